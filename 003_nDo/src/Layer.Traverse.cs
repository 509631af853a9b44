/*
 * Classifies one Photoshop layer into an ERootType and sets its index, ID and an icon path built
 * from that type. A group start is resolved by stepping down the layer stack one index at a time,
 * reading each descriptor, until a section end marker decides the type. Other layers are typed
 * from their descriptor keys, then from bounds or path kind. m_LayerReference, m_LayerType and
 * m_LayerDescriptor must be set before the call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using EllaLor;
using nDo.Normal;

namespace nDo {
	public partial class Layer {
		/// <summary>
		/// Every branch writes m_RootType and m_RootTypeImagePath. Only the group branch sets
		/// m_Length, m_LastLayerName and m_bIsNormal, and it returns early.
		/// </summary>
		private void Traverse() {
			var psApp = EvvezoPSWrapper.App;
			int itemIndex = psApp.ExecuteActionGet(this.m_LayerReference).GetInteger((int)psApp.CharIDToTypeID("ItmI"));
			int layerSectionTypeID = (int)psApp.StringIDToTypeID("layerSection");
			// With a background layer, the item index is reduced by one before it is stored, so
			// item 5 becomes 4.
			if(PhotoshopCustomFunctions.DocumentHasBackground()) {
				itemIndex--;
			}
			this.m_Index = itemIndex;
			this.m_ID = psApp.ExecuteActionGet(this.m_LayerReference).GetInteger((int)psApp.CharIDToTypeID("LyrI"));
			if (this.m_LayerType == "layerSectionStart") {
				int contentsCount = 0;
				List<dynamic> stackDescriptors = new List<dynamic>();
				int i = 0;
				// Each pass reads the next layer below by decrementing itemIndex and records its
				// descriptor. The loop exits only through the breaks below, so it depends on
				// reaching an end marker.
				while (true) {
					itemIndex--;
					var nextReference = EvvezoPSWrapper.GetActionReference();
					nextReference.PutIndex((int)psApp.CharIDToTypeID("Lyr "), itemIndex);
					var nextDesc = psApp.ExecuteActionGet(nextReference);
					stackDescriptors.Add(nextDesc);
					i++;
					string subType = psApp.TypeIDToStringID(nextDesc.GetEnumerationValue(layerSectionTypeID));
					// A nested group start marks this layer as a Group. The inner loop then scans
					// to the first end marker, which may belong to the nested group, and refines
					// the type from the name of the layer just before that marker.
					if (subType == "layerSectionStart") {
						this.m_RootType = ERootType.Group;
						while (true) {
							itemIndex--;
							nextReference = EvvezoPSWrapper.GetActionReference();
							nextReference.PutIndex((int)psApp.CharIDToTypeID("Lyr "), itemIndex);
							nextDesc = psApp.ExecuteActionGet(nextReference);
							stackDescriptors.Add(nextDesc);
							i++;
							subType = psApp.TypeIDToStringID(nextDesc.GetEnumerationValue(layerSectionTypeID));
							if (subType == "layerSectionEnd") {
								// i counts entries added, so stackDescriptors[i-1] is the end marker and
								// stackDescriptors[i-2] is the layer just before it. For [content, end],
								// i is 2 and index 0 is read.
								string name = stackDescriptors[i-2].GetString((int)psApp.CharIDToTypeID("Nm  "));
								if (name.Contains("rootType=[")) { this.m_RootType = ERootType.NormalContainer; }
								else if (name.StartsWith("ao0")) { this.m_RootType = ERootType.AmbientOcclusionContainer; }
								break;
							}
						}
						this.m_RootTypeImagePath = rootTypesPath + this.m_RootType.ToString() + fileExtension;
						break;
					}
					// Content layers only add to the count used for m_Length and for the Group or
					// EmptyGroup choice.
					if (subType == "layerSectionContent") {
						contentsCount++;
						continue;
					}
					if (subType == "layerSectionEnd") {
						// In an empty group the end marker comes first, so i-2 is -1 and the read
						// throws. That, or a failed Enum.Parse, falls to EmptyGroup.
						try {
							// The last content layer's name decides the type. A name holding
							// "rootType=[" is parsed into the enum through
							// CNormalRoot.GetRootProperty and marks the layer as normal, with its
							// icon taken from normalConversionPath.
							this.m_LastLayerName = stackDescriptors[i-2].GetString((int)psApp.CharIDToTypeID("Nm  "));
							if(this.m_LastLayerName.Contains("rootType=[")) {
								this.m_RootType = (ERootType)Enum.Parse(typeof(ERootType), CNormalRoot.GetRootProperty(this.m_LastLayerName, "rootType"));
								this.m_RootTypeImagePath = normalConversionPath + this.m_RootType.ToString() + fileExtension;
								this.m_bIsNormal = true;
							}
							else if(this.m_LastLayerName.StartsWith("ao0")) {
								this.m_RootType = ERootType.AmbientOcclusion;
								this.m_RootTypeImagePath = rootTypesPath + this.m_RootType.ToString() + fileExtension;
							}
							else {
								this.m_RootType = contentsCount > 0 ? ERootType.Group : ERootType.EmptyGroup;
								this.m_RootTypeImagePath = rootTypesPath + this.m_RootType.ToString() + fileExtension;
							}
						}
						catch (Exception) {
							this.m_RootType = ERootType.EmptyGroup;
							this.m_RootTypeImagePath = rootTypesPath + this.m_RootType.ToString() + fileExtension;
						}
						this.m_Length = contentsCount;
						break;
					}
				}
				return;
			}
			this.m_RootType = ERootType.ArtLayer;
			// The keys are checked in this order, so a descriptor with both keys becomes
			// Unsupported; one with neither stays ArtLayer.
			object[][] roots = {
							   new object[]{ "adjustment", ERootType.Unsupported},
							   new object[]{ "textKey", ERootType.Text},
							   };
			for (int i = 0; i < roots.Length; i++) {
				if (this.m_LayerDescriptor.HasKey((int)psApp.StringIDToTypeID(roots[i][0].ToString()))) {
					this.m_RootType = (ERootType)roots[i][1];
					break;
				}
			}

			if (this.m_RootType == ERootType.ArtLayer) {
				// The bounds come from the document's active layer, not from m_LayerReference.
				var boundsID = PhotoshopCustomFunctions.GetBoundsStringID(psApp.ActiveDocument.ActiveLayer.Bounds as Array);
				// Any other bounds value leaves the type as ArtLayer.
				switch(boundsID) {
					case "exceeds":
					case "matches":
						this.m_RootType = ERootType.EdgeBrush; break;
					case "exceedsAll":
					case "matchesAll":
						this.m_RootType = ERootType.Photograph; break;
					case "within": 
						this.m_RootType = ERootType.Brush; break;
				}
			}
			else if (this.m_RootType == ERootType.Unsupported) {
				// Only layers whose Kind is 3 are re-typed; any other layer stays Unsupported.
				if ((int)psApp.ActiveDocument.ActiveLayer.Kind == 3) {
					bool hasVectorMask;
					try {
						int pathCount = psApp.ActiveDocument.PathItems.Count;
						// The collection is indexed by its count, so with three paths item 3 is
						// read. No paths or a failed read leaves hasVectorMask false, which gives
						// Solid.
						int pathKind = (int)psApp.ActiveDocument.PathItems[pathCount].Kind;
						hasVectorMask = pathKind == 4;
					}
					catch (System.Runtime.InteropServices.COMException) {
						hasVectorMask = false;
					}
					catch (ArgumentException) {
						hasVectorMask = false;
					}
					if (hasVectorMask) {
						this.m_RootType = ERootType.Shape;
					}
					else {
						this.m_RootType = ERootType.Solid;
					}
				}
			}
			// This path applies to every non-group type, including the types set just above.
			this.m_RootTypeImagePath = rootTypesPath + this.m_RootType.ToString() + fileExtension;
		}
	}
}
