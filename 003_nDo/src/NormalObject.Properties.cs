/*
 * Exposes the settings of a partial NormalObject as properties backed by private fields. Blend and
 * Opacity also push their values into m_Normal when it is set, keeping that object in step with
 * the cached fields. ZFactor instead stores its value and then calls ApplyZNormalProperties. The
 * other settings only store their value.
 */
using System;
using System.Windows.Media.Media3D;
using System.Xml.Serialization;

using EHIntPtr = System.IntPtr;

using EllaLor;

namespace nDo
{
	public partial class NormalObject
	{
		//
		// Properties
		//
		
		public EPsBlendMode	Blend
		{
			get
			{
				if(m_Normal != null)
				{
					return (EPsBlendMode)(m_Normal.BlendMode);
				}
				else
				{
					// With no m_Normal the getter reports the normal mode, not the m_Blend value
					// cached by the setter.
					return EPsBlendMode.EPsNormalBlendMode;
				}
			}
			set
			{
				if(m_Normal != null)
				{
					// The chained assignment writes the value into m_Normal.BlendMode and also
					// caches it in m_Blend.
					m_Blend = m_Normal.BlendMode = value;
				}
				else
				{
					m_Blend = value;
				}
			}
		}
		
		
		public double	Opacity
		{
			get
			{
				return m_Opacity;
			}
			set
			{
				// Written straight through to the live layer when one exists.
				m_Opacity = value;
				if(m_Normal != null) m_Normal.Opacity = value;
			}
		}
	
		
		public double	Size
		{
			get
			{
				return m_Size;
			}
			set
			{
				m_Size = value;
			}
		}
		
		public double	Depth
		{
			get
			{
				return m_Depth;
			}
			set
			{
				m_Depth = value;
			}
		}
		
		public double	Contrast
		{
			get
			{
				return m_Contrast;
			}
			set
			{
				m_Contrast = value;
			}
		}
		
		public double	Softness
		{
			get
			{
				return m_Softness;
			}
			set
			{
				m_Softness = value;
			}
		}
		
		public double	Falloff
		{
			get
			{
				return m_Falloff;
			}
			set
			{
				m_Falloff = value;
			}
		}
		
		public double	PlaneFill
		{
			get
			{
				return m_PlaneFill;
			}
			set
			{
				m_PlaneFill = value;
			}
		}
		
		public double	Scale
		{
			get
			{
				return m_Scale;
			}
			set
			{
				m_Scale = value;
			}
		}
		
		public double	AntiAlias
		{
			get
			{
				return m_AntiAlias;
			}
			set
			{
				m_AntiAlias = value;
			}
		}
		
		public double	ZFactor
		{
			get
			{
				return m_ZFactor;
			}
			set
			{
				m_ZFactor = value;
				// Runs after m_ZFactor is stored, so the call sees the new value.
				ApplyZNormalProperties();
			}
		}
		
	}

}
