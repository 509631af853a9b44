using System;
using EllaLor;

namespace nDo
{
	public partial class Layer
	{
#region PROPERTIES
		public bool Visible{
			get{
			return m_Visible;
			}
			set{
			dynamic psRef = EllaLor.EvvezoPSWrapper.App;
			dynamic e = EllaLor.EvvezoPSWrapper.GetActionDescriptor();
			dynamic s = EllaLor.EvvezoPSWrapper.GetActionList();
			
			try{
			s.PutReference(m_LayerReference);
			
			// The target layer goes in a reference list under the "null" key of the action
			// descriptor.
			e.PutList(
				(int)psRef.StringIDToTypeID("null"),
				s
				);
			
			psRef.ExecuteAction(
				(int)psRef.StringIDToTypeID(value ? "show" : "hide"),
				e,
				3
				);
			// Cached only after the host command succeeds; a swallowed COMException leaves Visible
			// at its old value with no error raised.
			m_Visible = value;}catch(System.Runtime.InteropServices.COMException){}
			}
		}
		
		public string LayerType{
			get{
			return m_LayerType;
			}
		}
		public int Index{
			get{
			return m_Index;}
			set{
				m_Index = value;
			}
		}
		public int ID{
			get{
			return m_ID;}
			set{
				m_ID = value;
			}
		}
		public int Length{
			get{
			return m_Length;}
			set{
			m_Length = value;
			}
		}
		public string LastLayerName{
			get{
				return m_LastLayerName;
			}
			set{
				m_LastLayerName = value;
			}
		}
		public string LastLayerOfLastLayerSetName{
			get{
				return m_LastLayerOfLastLayerSetName;
			}
			set{
				m_LastLayerOfLastLayerSetName = value;
			}
		}
		public string RootTypeImagePath{
			get{
				return m_RootTypeImagePath;
			}
		}
		public ERootType RootType{
			get{
				return m_RootType;
			}
		}
#endregion
	}
}
