/*
 * Exposes a layer's cached state as properties, and only Visible reaches the host application: its
 * setter sends a show or hide action aimed at the stored layer reference, then updates the cached
 * flag.
 */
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
			dynamic app = EllaLor.EvvezoPSWrapper.App;
			dynamic desc = EllaLor.EvvezoPSWrapper.GetActionDescriptor();
			dynamic targets = EllaLor.EvvezoPSWrapper.GetActionList();
			
			try{
			// The layer reference is put in a list that goes into the descriptor under the "null"
			// key, which marks it as the action's target.
			targets.PutReference(m_LayerReference);
			
			desc.PutList(
				(int)app.StringIDToTypeID("null"),
				targets
				);
			
			app.ExecuteAction(
				(int)app.StringIDToTypeID(value ? "show" : "hide"),
				desc,
				3
				);
			// m_Visible changes only if ExecuteAction returns without a COMException; when one is
			// thrown it is swallowed, and the getter keeps reporting the previous value.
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
