/*
 * Turns an element of the General kind into meshes: first the base fields, then each enabled solid
 * and mesh of its fine-detail geometry, with further fallbacks for the color.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DotCAD.Math;

namespace SelveFen
{
	public class RevitGeneral : RevitElement
	{
		public override ElementTypes ElementType
		{
			get { return ElementTypes.General; }
		}

		public RevitGeneral()
			: base()
		{
		}

		/// <summary>
		/// The color falls back from the largest-area material to geometries.GetFirstMaterialColor,
		/// then to the category material. When Is2D is true the call succeeds regardless of
		/// geometry; otherwise it needs at least one RevitMeshes.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool Initialize(Autodesk.Revit.DB.Element sourceElement)
		{
			// Assessment base value
			if (!base.Initialize(sourceElement)) {
				return false;
			}

			Autodesk.Revit.DB.Options getOptions = sourceElement.Document.Application.Create.NewGeometryOptions();
			getOptions.DetailLevel = Autodesk.Revit.DB.ViewDetailLevel.Fine;
			Autodesk.Revit.DB.GeometryElement geometryElement = sourceElement.get_Geometry(getOptions);
			if (geometryElement != null) {
				List<Autodesk.Revit.DB.Solid> solidList = new List<Autodesk.Revit.DB.Solid>();
				List<Autodesk.Revit.DB.Mesh> meshList = new List<Autodesk.Revit.DB.Mesh>();
				
				RevitElement.GetSolidAndMeshList(sourceElement, geometryElement, solidList, meshList);
				
				foreach (Autodesk.Revit.DB.Solid solid in solidList) {
					geometries.Add(RevitMeshes.Create(sourceElement.Document, solid));
				}
				
				foreach (Autodesk.Revit.DB.Mesh mesh in meshList) {
					geometries.Add(RevitMeshes.Create(sourceElement.Document, mesh));
				}
			}
			
			if (materialColor == 0) {
				materialColor = geometries.GetFirstMaterialColor();
			}

			if (materialColor == 0 && sourceElement.Category != null && sourceElement.Category.Material != null) {
				materialColor = RevitPrimitive.GetColor(sourceElement.Category.Material.Color);
			}

			if (Is2D) {
				return true;
			}
			return ContainsSolid();
		}
	}
}
