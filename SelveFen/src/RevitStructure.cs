/*
 * Abstract base for structural members that can be streamed, moved, rotated and offset, plus
 * static helpers that work on Revit geometry. CreateStructure builds a member from a type code by
 * reflection, which is how RevitStructures.Read turns a stored type byte back into an object. The
 * ComputeSetBack overloads first pick the end faces of solids through GetSetBackFaces. From those
 * faces they derive how far each end of a straight sweep is set back and which way each end cut
 * faces. BeginUnjoinCuttingElements and EndUnjoinCuttingElements are called as a pair around work
 * that needs an element without its cutting joins.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using DotCAD.Math;
using Autodesk.Revit.DB;
using Point = DotCAD.Math.Point;
using Plane = DotCAD.Math.Plane;

namespace SelveFen
{
	public abstract class RevitStructure {
		public abstract StructureTypes StructureType { get; }
		public abstract void Read(BinaryReader reader, uint version);
		public abstract void Write(BinaryWriter writer, uint version);
		public abstract void Move(Point vector);
		public abstract void Rotate(Matrix matrix);
		public abstract void OffsetHorizontal(double range, bool moveProfile);
		public abstract void OffsetVertical(double range, bool moveProfile);

		public RevitStructure() { }

		public static RevitStructure CreateStructure(byte structureType)
		{
			return CreateStructure((StructureTypes)structureType);
		}
		
		public static RevitStructure CreateStructure(StructureTypes structureType)
		{
			if (structureType == StructureTypes.None) { return null; }
			
			string assemblyName = "SelveFen";
			// The type is found by name: each enum value X must match a class named RevitX in the
			// SelveFen assembly, or null is returned.
			string typeName = string.Concat(assemblyName, ".Revit", structureType.ToString());
			RevitStructure structure = null;
			try {
				// For example, StructureTypes.Haunch gives the name SelveFen.RevitHaunch. The
				// class needs a public parameterless constructor. Any failure to load, construct
				// or cast yields null, so callers must check the result.
				structure = AppDomain.CurrentDomain.CreateInstanceAndUnwrap(assemblyName, typeName) as RevitStructure;
			}
			catch (Exception){
				structure = null;
			}
			return structure;
		}
		
		public static void ComputeSetBack(RevitCurve sweepCurve, RevitLoop profile, List<Solid> solidList, bool crowdVector, 
		                                   ref double startSetBack, ref Point startSetBackNormal, ref Point startSetBackPoint, 
		                                   ref double endSetBack, ref Point endSetBackNormal, ref Point endSetBackPoint)
		{
			Face startFace = null;
			Face endFace = null;
			// When the sweep is not a straight line, or no end faces are found, both setbacks are
			// zero. The normals then point straight out of the curve, backwards at the start and
			// forwards at the end, anchored at the curve's end points.
			if (!GetSetBackFaces(sweepCurve, solidList, ref startFace, ref endFace))
			{
				startSetBack = 0;
				startSetBackNormal = -sweepCurve.VectorS;
				startSetBackPoint = sweepCurve.PointS; 
				endSetBack = 0;
				endSetBackNormal = sweepCurve.VectorE;   
				endSetBackPoint = sweepCurve.PointE; 
				return;
			}
			
			ComputeSetBack(startFace, endFace, sweepCurve, profile, crowdVector, 
				           ref startSetBack, ref startSetBackNormal, ref startSetBackPoint,
			               ref endSetBack, ref endSetBackNormal, ref endSetBackPoint);
		}
		
		public static void ComputeSetBack(RevitCurve sweepCurve, RevitLoop profile, List<Solid> solidList, bool crowdVector, 
		                                   ref double startSetBack, ref Point startSetBackNormal, 
		                                   ref double endSetBack, ref Point endSetBackNormal)
		{
			Point endSetBackPoint = default(Point);
			Point startSetBackPoint = default(Point);
			// Serves callers that don't need the setback points; the points are computed into
			// locals and dropped.
			ComputeSetBack(sweepCurve, profile, solidList, crowdVector, 
			               ref startSetBack, ref startSetBackNormal, ref startSetBackPoint,
			               ref endSetBack, ref endSetBackNormal, ref endSetBackPoint);
		}
		
		public static void ComputeSetBack(RevitCurve sweepCurve, RevitLoop profile, Solid solid, bool crowdVector, 
		                                   ref double startSetBack, ref Point startSetBackNormal, ref Point startSetBackPoint, 
		                                   ref double endSetBack, ref Point endSetBackNormal, ref Point endSetBackPoint)
		{
			List<Solid> solidList = new List<Solid>();
			solidList.Add(solid);
			ComputeSetBack(sweepCurve, profile, solidList, crowdVector, 
			               ref startSetBack, ref startSetBackNormal, ref startSetBackPoint, 
			               ref endSetBack, ref endSetBackNormal, ref endSetBackPoint);
		}
		
		public static void ComputeSetBack(RevitCurve sweepCurve, RevitLoop profile, Solid solid, bool crowdVector, 
		                                   ref double startSetBack, ref Point startSetBackNormal, 
		                                   ref double endSetBack, ref Point endSetBackNormal)
		{
			Point endSetBackPoint = default(Point);
			Point startSetBackPoint = default(Point);
			List<Solid> solidList = new List<Solid>();
			solidList.Add(solid);
			ComputeSetBack(sweepCurve, profile, solidList, crowdVector, 
			               ref startSetBack, ref startSetBackNormal, ref startSetBackPoint,
			               ref endSetBack, ref endSetBackNormal, ref endSetBackPoint);
		}
		
		public static void ComputeSetBack(Face startFace, Face endFace, RevitCurve sweepCurve, RevitLoop profile, bool crowdVector, 
		                                   ref double startSetBack, ref Point startSetBackNormal, ref Point startSetBackPoint, 
		                                   ref double endSetBack, ref Point endSetBackNormal, ref Point endSetBackPoint)
		{
			// All outputs are reset first, so values passed in by ref never survive.
			startSetBack = 0;
			startSetBackNormal = Point.Empty;
			startSetBackPoint = Point.Empty;
			endSetBack = 0;
			endSetBackNormal = Point.Empty;
			endSetBackPoint = Point.Empty;
			
			// GetFaceMinDot fills startSetBackPoint through its ref argument with a point of the
			// start face, chosen by projection on the start direction.
			RevitPrimitive.GetFaceMinDot(startFace, sweepCurve.VectorS, ref startSetBackPoint);
			double faceProjMax = RevitPrimitive.GetFaceMaxDot(startFace, profile.Vector); 
			// A face narrower than 7/8 of the profile width, measured along profile.Vector, gets a
			// square cut. For example, with Width 0.4 the limit is 0.35, so a face spanning 0.3
			// gives -VectorS. A wider face lends its own normal.
			if (faceProjMax - RevitPrimitive.GetFaceMinDot(startFace, profile.Vector) < profile.Width * 0.875)
				startSetBackNormal = -sweepCurve.VectorS;
			else { 
				startSetBackNormal = RevitPrimitive.GetFaceNormal(startFace);
				if (crowdVector) {
					// crowdVector keeps only the normal's parts along profile.Vector and
					// profile.Normal, dropping any other component, then rescales the result to
					// unit length.
					startSetBackNormal = (profile.Vector * Point.Dot(startSetBackNormal, profile.Vector)) + 
						profile.Normal * Point.Dot(startSetBackNormal, profile.Normal);
					startSetBackNormal.Normalize();
				}
			}
			// Positive when the face point lies ahead of the curve start. For a line from x=0 to
			// x=10 along X with the point at x=2, this gives 2.
			startSetBack = Point.Dot(startSetBackPoint - sweepCurve.PointS, sweepCurve.VectorS);
			
			// The end mirrors the start, but uses GetFaceMaxDot along VectorE.
			RevitPrimitive.GetFaceMaxDot(endFace, sweepCurve.VectorE, ref endSetBackPoint);
			faceProjMax = RevitPrimitive.GetFaceMaxDot(endFace, profile.Vector);
			if (faceProjMax - RevitPrimitive.GetFaceMinDot(endFace, profile.Vector) < profile.Width * 0.875)
				endSetBackNormal = sweepCurve.VectorE;
			else {
				endSetBackNormal = RevitPrimitive.GetFaceNormal(endFace);
				if (crowdVector) {
					endSetBackNormal = (profile.Vector * Point.Dot(endSetBackNormal, profile.Vector)) +
						profile.Normal * Point.Dot(endSetBackNormal, profile.Normal);
					endSetBackNormal.Normalize();
				}
			}
			// Measured against -VectorE, so a point short of the end is positive. With the line
			// above and the point at x=9, Dot(-1, -1) gives 1.
			endSetBack = Point.Dot(endSetBackPoint - sweepCurve.PointE, -sweepCurve.VectorE);
		}
		
		/// <summary>
		/// Scans every face of every solid. Faces whose normal is near perpendicular to the sweep
		/// are skipped as side faces.
		/// </summary>
		public static bool GetSetBackFaces(Point sweepCenter, Point sweepVector, List<Solid> solidList, 
		                                    ref Face startFace, ref Face endFace)
		{
			startFace = null;
			endFace = null;
			
			double profProj, startFaceProj = 0, endFaceProj = 0;
			foreach (Solid solid in solidList)
			{
				foreach (Face face in solid.Faces)
				{
					Point normal = RevitPrimitive.GetFaceNormal(face);
					profProj = Point.Dot(normal, sweepVector);
					if (Calc.IsNearZero(profProj)) { continue; }
					
					double faceDist = Point.Dot(RevitPrimitive.GetFaceCenter(face) - sweepCenter, sweepVector);
					// A face turned against the sweep is a start candidate, and the one whose
					// centre lies furthest back along the sweep wins. Faces turned along the sweep
					// compete for the end by lying furthest forward. Ties keep the first face met.
					if (profProj < 0) {
						if (startFace == null || faceDist < startFaceProj) { startFace = face; startFaceProj = faceDist; } }
					if (profProj > 0) {
						if (endFace == null || faceDist > endFaceProj) 
						{ endFace = face; endFaceProj = faceDist; } }
				}
			}
			
			// An empty list, or faces on only one side, returns false.
			if (startFace == null || endFace == null) { return false; }
			return true;
		}
		
		public static bool GetSetBackFaces(RevitCurve sweepCurve, List<Solid> solidList, ref Face startFace, ref Face endFace)
		{
			// Only an exact RevitLine qualifies; the exact type check also rejects any subclass of
			// RevitLine.
			if (sweepCurve.GetType() != typeof(RevitLine)) { return false; }
			// sweepVector briefly holds the end point so the line's midpoint can be formed, then
			// is replaced by the start direction.
			Point sweepVector = sweepCurve.PointE;
			Point sweepCenter = (sweepCurve.PointS + sweepVector) * 0.5;
			sweepVector = sweepCurve.VectorS;
			return GetSetBackFaces(sweepCenter, sweepVector, solidList, ref startFace, ref endFace);
		}


		public static bool GetSetBackFaces(Point sweepCenter, Point sweepVector, Solid solid, ref Face startFace, ref Face endFace)
		{
			List<Solid> solidList = new List<Solid>();
			solidList.Add(solid);
			return GetSetBackFaces(sweepCenter, sweepVector, solidList, ref startFace, ref endFace);
		}
		
		public static bool GetSetBackFaces(RevitCurve sweepCurve, Solid solid, ref Face startFace, ref Face endFace)
		{
			List<Solid> solidList = new List<Solid>();
			solidList.Add(solid);
			return GetSetBackFaces(sweepCurve, solidList, ref startFace, ref endFace);
		}
		
		/// <summary>
		/// Returns the largest-area face among those whose normal has a dot product of at least
		/// 0.001 with the given normal, that is, faces turned towards it. Returns null when none
		/// qualify or the list is empty.
		/// </summary>
		public static Face GetLargestFace(Point normal, List<Solid> solidList)
		{
			Face facet = null;
			double fArea, fLargestArea = 0;
			Plane plane = new Plane();
			plane.Normal = normal;
			Point y = normal.Vertical();
			Matrix.ToPlane(normal, y);
			foreach (Solid solid in solidList)
			{
				foreach (Face face in solid.Faces)
				{
					Point normalFace = RevitPrimitive.GetFaceNormal(face);
					if (Point.Dot(normalFace, normal) < 0.001) { continue; }
					fArea = face.Area;
					if (facet == null || fArea > fLargestArea) 
					{ facet = face; fLargestArea = fArea; } 
				}
			}
			return facet;
		}
		
		public static Face GetLargestFace(Point normal, Solid solid)
		{
			List<Solid> solidList = new List<Solid>();
			solidList.Add(solid);
			return GetLargestFace(normal, solidList);
		}
		
		/// <summary>
		/// Opens a sub-transaction on the element's document and unjoins each joined element that
		/// cuts sourceElement. The type list limits which elements are considered; an empty list
		/// accepts every type. The sub-transaction is returned still open, even when nothing was
		/// joined, and must be passed to EndUnjoinCuttingElements.
		/// </summary>
		public static SubTransaction BeginUnjoinCuttingElements(Element sourceElement, params Type[] elementTypeArr)
		{
			SubTransaction subTransaction = new SubTransaction(sourceElement.Document);
			subTransaction.Start();
			// Any failure rolls the sub-transaction back before the exception propagates, so the
			// caller receives no transaction to end.
			try {
				bool test = false;
				bool found;
				ICollection<ElementId> joinedElements = JoinGeometryUtils.GetJoinedElements(sourceElement.Document, sourceElement);
				if (joinedElements == null || joinedElements.Count <= 0) return subTransaction;

				foreach (ElementId testId in joinedElements)
				{
					Element testElement = sourceElement.Document.GetElement(testId);
					found = elementTypeArr.Length == 0;
					if (!found)
					{
						foreach (Type elementType in elementTypeArr)
						{
							if (elementType.IsInstanceOfType(testElement)) { found = true; break; }
						}
						if (!found) { continue; }
					}
					found = false;
					try {
						// An ArgumentException from this check is treated as not cutting, and the
						// element stays joined.
						found = JoinGeometryUtils.IsCuttingElementInJoin(sourceElement.Document, testElement, sourceElement);
					}
					catch (Autodesk.Revit.Exceptions.ArgumentException) { found = false; }
					if (found) { 
						test = true; 
						JoinGeometryUtils.UnjoinGeometry(sourceElement.Document, testElement, sourceElement);
					}
				}
				// Regenerates only if something was unjoined, so geometry read afterwards reflects
				// the unjoined state.
				if (test) { sourceElement.Document.Regenerate(); }
			}
			catch(Exception ex) { subTransaction.RollBack(); throw ex; }
			return subTransaction;
		}

		/// <summary>
		/// Rolls back rather than committing. This restores the joins removed by
		/// BeginUnjoinCuttingElements and also discards any other document change made while the
		/// sub-transaction was open.
		/// </summary>
		public static void EndUnjoinCuttingElements(SubTransaction transaction) 
		{
			if (transaction == null) return;
			transaction.RollBack();
		}
	}

}
