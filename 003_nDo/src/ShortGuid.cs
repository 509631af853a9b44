using System;

namespace nDo
{
    /// <summary>
    /// A GUID written as 22 URL-safe base64 characters, short enough for layer names and free of
    /// the quotes, brackets and semicolons that layer names and scripts use as delimiters.
    /// </summary>
    public struct ShortGuid
    {
        private readonly string m_Value;

        public ShortGuid(string _value)
        {
            m_Value = _value;
        }

        public static ShortGuid NewGuid()
        {
            string encoded = Convert.ToBase64String(Guid.NewGuid().ToByteArray());
            return new ShortGuid(encoded.Replace("/", "_").Replace("+", "-").Substring(0, 22));
        }

        public override string ToString()
        {
            return m_Value;
        }

        public static implicit operator string(ShortGuid _shortGuid)
        {
            return _shortGuid.m_Value;
        }

        public static implicit operator ShortGuid(string _value)
        {
            return new ShortGuid(_value);
        }
    }
}
