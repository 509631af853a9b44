/*
 * Stores the host document's active layer in m_LayerSet on construction.
 */
namespace nDo.Normal
{
	class CNormalContainerObject
	{
		dynamic m_LayerSet;
		public CNormalContainerObject()
		{
			m_LayerSet = EllaLor.EvvezoPSWrapper.App.ActiveDocument.ActiveLayer;
		}
	}
}
