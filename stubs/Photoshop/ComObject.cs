// Plain stand-in for the host program's scripting object model, used on Linux where there is no COM.
// Base class of every stand-in object: member names resolve without regard to case and arguments
// are converted the way IDispatch converts them.

using System;
using System.Dynamic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Photoshop
{
    public class ComObject : DynamicObject
    {
        private const int E_FAIL = unchecked((int)0x80004005);
        private const int DISP_E_TYPEMISMATCH = unchecked((int)0x80020005);

        internal static COMException Refuse(string Message)
        {
            return new COMException(Message, E_FAIL);
        }

        public override bool TryGetMember(GetMemberBinder Binder, out object Result)
        {
            Result = null;
            PropertyInfo Property = FindProperty(Binder.Name);
            if (Property == null || !Property.CanRead)
            {
                return false;
            }
            Result = Call(() => Property.GetValue(this, null));
            return true;
        }

        public override bool TrySetMember(SetMemberBinder Binder, object Value)
        {
            PropertyInfo Property = FindProperty(Binder.Name);
            if (Property == null || !Property.CanWrite)
            {
                return false;
            }
            object Converted;
            if (!TryConvert(Value, Property.PropertyType, out Converted))
            {
                throw new COMException("Type mismatch: " + Binder.Name, DISP_E_TYPEMISMATCH);
            }
            Call(() => { Property.SetValue(this, Converted, null); return null; });
            return true;
        }

        public override bool TryInvokeMember(InvokeMemberBinder Binder, object[] Args, out object Result)
        {
            return TryInvoke(Binder.Name, Args, out Result);
        }

        public override bool TryGetIndex(GetIndexBinder Binder, object[] Indexes, out object Result)
        {
            return TryInvoke("Item", Indexes, out Result);
        }

        public override bool TryBinaryOperation(BinaryOperationBinder Binder, object Arg, out object Result)
        {
            // Two COM objects compare by identity whatever their classes are.
            if (Binder.Operation == ExpressionType.Equal || Binder.Operation == ExpressionType.NotEqual)
            {
                Result = ReferenceEquals(this, Arg) == (Binder.Operation == ExpressionType.Equal);
                return true;
            }
            return base.TryBinaryOperation(Binder, Arg, out Result);
        }

        private PropertyInfo FindProperty(string Name)
        {
            return GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(P => P.GetIndexParameters().Length == 0 && string.Equals(P.Name, Name, StringComparison.OrdinalIgnoreCase));
        }

        private bool TryInvoke(string Name, object[] Args, out object Result)
        {
            Result = null;
            MethodInfo[] Methods = GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(M => string.Equals(M.Name, Name, StringComparison.OrdinalIgnoreCase)
                    && M.DeclaringType != typeof(ComObject) && typeof(ComObject).IsAssignableFrom(M.DeclaringType))
                .OrderBy(M => M.GetParameters().Length)
                .ToArray();
            if (Methods.Length == 0)
            {
                return false;
            }
            foreach (MethodInfo Method in Methods)
            {
                object[] Converted;
                if (TryConvertArguments(Args, Method.GetParameters(), out Converted))
                {
                    Result = Call(() => Method.Invoke(this, Converted));
                    return true;
                }
            }
            // A wrong argument count and a failed conversion both give DISP_E_TYPEMISMATCH here,
            // whereas IDispatch reports a wrong count as DISP_E_BADPARAMCOUNT.
            throw new COMException("Type mismatch or wrong number of arguments: " + Name, DISP_E_TYPEMISMATCH);
        }

        private static bool TryConvertArguments(object[] Args, ParameterInfo[] Parameters, out object[] Converted)
        {
            Converted = new object[Parameters.Length];
            if (Args.Length > Parameters.Length)
            {
                return false;
            }
            for (int i = 0; i < Parameters.Length; i++)
            {
                if (i < Args.Length && Args[i] != Type.Missing)
                {
                    if (!TryConvert(Args[i], Parameters[i].ParameterType, out Converted[i]))
                    {
                        return false;
                    }
                }
                else if (Parameters[i].IsOptional)
                {
                    Converted[i] = Parameters[i].DefaultValue is DBNull ? null : Parameters[i].DefaultValue;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        private static bool TryConvert(object Value, Type Target, out object Result)
        {
            Result = Value;
            if (Target == typeof(object) || Target.IsInstanceOfType(Value))
            {
                return true;
            }
            if (Value == null)
            {
                // An empty variant becomes zero, false or nothing.
                Result = Target.IsValueType ? Activator.CreateInstance(Target) : null;
                return true;
            }
            try
            {
                if (Target.IsEnum)
                {
                    Result = Enum.ToObject(Target, Convert.ToInt64(Value, CultureInfo.InvariantCulture));
                    return true;
                }
                if (Value is Enum)
                {
                    Value = Convert.ToInt64(Value, CultureInfo.InvariantCulture);
                }
                if (Value is IConvertible && typeof(IConvertible).IsAssignableFrom(Target))
                {
                    Result = Convert.ChangeType(Value, Target, CultureInfo.InvariantCulture);
                    return true;
                }
            }
            catch (FormatException)
            {
            }
            catch (InvalidCastException)
            {
            }
            catch (OverflowException)
            {
            }
            Result = null;
            return false;
        }

        private static object Call(Func<object> Body)
        {
            try
            {
                return Body();
            }
            catch (TargetInvocationException Error)
            {
                ExceptionDispatchInfo.Capture(Error.InnerException).Throw();
                throw;
            }
        }
    }

    public enum DialogModes
    {
        psDisplayNoDialogs = 3,
        DialogModes_NO = psDisplayNoDialogs
    }
}
