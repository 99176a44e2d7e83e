/*
 * Models a board-like element whose cut-outs are stored as closed 3D outlines keyed by an integer,
 * and derives those outlines from Revit geometry. Read and Write serialize the outlines after the
 * base element's data. Move and Rotate apply the element's own transform to every outline so the
 * outlines stay aligned with the element. The static GetOpenings projects each solid's largest
 * faces into a 2D surface frame and builds outer regions and loops from them. It then lifts the
 * results back to world coordinates and keys each one by the wall insert whose centre falls on it,
 * or by a generated key. It returns null to reject the element when a face is inclined, an outline
 * self-crosses, or a wall sweep is unusable or too near the surface.
 */
using Autodesk.Revit.DB;
using DotCAD.Math;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Media3D;
using Point = DotCAD.Math.Point;

namespace SelveFen {
	/// <summary>
	/// The two virtual surface methods can be overridden; by default they return the world Z and X
	/// axes.
	/// </summary>
	public abstract class RevitBoard : RevitElement {
		public RevitBoard() {
			// Created empty so Read, Write, Move and Rotate can use it without a null check.
			this.openings = new Dictionary<int, PointArray>();
		}

		/// <summary>
		/// Keys come from GetOpenings as an insert's element id, or as a key counting up from
		/// int.MinValue for an outline with no matching insert.
		/// </summary>
		protected Dictionary<int, PointArray> openings;
		public Dictionary<int, PointArray> Openings {
			get {
				return this.openings;
			}
		}

		/// <summary>
		/// Layout: opening count, then for each opening its key, point count and points, then a
		/// count of strings that are read and discarded. Clearing first means the stream fully
		/// replaces the current openings, and a repeated key keeps the last outline read.
		/// </summary>
		public override void Read( BinaryReader reader, uint version ) {
			base.Read( reader, version ); // RevitElement
			this.openings.Clear();
			int num = reader.ReadInt32();
			for ( int i = 0; i < num; i++ ) {
				PointArray op = new PointArray();
				int key = reader.ReadInt32();
				int num2 = reader.ReadInt32();
				for ( int j = 0; j < num2; j++ ) {
					Point point = RevitPrimitive.ReadPoint( reader );
					op.Add( point );
				}
				this.openings[key] = op;
			}
			// The trailing string block is skipped, and Write always emits zero for it.
			int num3 = reader.ReadInt32();
			for ( int j = 0; j < num3; j++ ) {
				reader.ReadString();
			}
		}
		/// <summary>
		/// The dictionary's enumeration order decides the order openings are written; Read does not
		/// depend on that order because it stores by key.
		/// </summary>
		public override void Write( BinaryWriter writer, uint version ) {
			base.Write( writer, version ); // RevitElement
			writer.Write( this.openings.Count );
			foreach ( int Id in this.openings.Keys ) {
				PointArray op = this.openings[Id];
				writer.Write( Id );
				writer.Write( op.Count );
				foreach ( Point point in op ) {
					RevitPrimitive.WritePoint( writer, point );
				}
			}
			// Empty string block, matching what Read expects to skip.
			writer.Write( 0 );
		}

		/// <summary>
		/// Outlines share the element's coordinates, so they are shifted by the same vector.
		/// </summary>
		public override void Move( Point vector ) {
			base.Move( vector );
			foreach ( PointArray op in this.openings.Values ) {
				op.op_AdditionAssignment( vector );
			}
		}

		/// <summary>
		/// Every outline point is multiplied by the same matrix as the element.
		/// </summary>
		public override void Rotate( Matrix matrix ) {
			base.Rotate( matrix );
			foreach ( PointArray op in this.openings.Values ) {
				op.op_MultiplicationAssignment( matrix );
			}
		}

		public virtual Point GetSurfaceNormal( Element sourceElement ) {
			return Point.ZVector;
		}

		public virtual Point GetSurfaceVector( Element sourceElement ) {
			return Point.XVector;
		}

		/// <summary>
		/// Returns null when the element is rejected, otherwise a possibly empty map. The 2D frame
		/// has x along surfaceVector and y along the normalized normal×vector.
		/// </summary>
		public static Dictionary<int, PointArray> GetOpenings( Element sourceElement, Point surfaceCenter, Point surfaceNormal, Point surfaceVector, List<Solid> solidList, double thicknessOfBoard ) {
			Dictionary<int, PointArray> dictionary = new Dictionary<int, PointArray>();
			List<Element> list = new List<Element>();
			// Only walls contribute inserts; for any other element the list stays empty, so every
			// outline gets a generated key.
			if ( typeof( Wall ).IsInstanceOfType( sourceElement ) ) {
				HostObject hostObject = sourceElement as HostObject;
				if ( hostObject == null ) {
					return dictionary;
				}
				if ( typeof( Wall ).IsInstanceOfType( sourceElement ) ) {
					foreach ( ElementId elementId in hostObject.FindInserts( true, true, true, true ) ) {
						Element element = hostObject.Document.GetElement( elementId );
						if ( element == null ) {
							continue;
						}
						list.Add( element );
					}
				}
			}

			// For non-walls, a face that is neither of the two large faces and is not vertical
			// rejects the element; a side with normal (0.7, 0, 0.7) fails, while one with (1, 0,
			// 0) passes.
			if ( typeof( Wall ).IsInstanceOfType( sourceElement ) == false ) {
				foreach ( Solid solid in solidList ) {
					Face largestFace = RevitStructure.GetLargestFace( surfaceNormal, solid );
					if ( largestFace != null ) {
						Face largestFace2 = RevitStructure.GetLargestFace( -surfaceNormal, solid );
						Point faceNormal = RevitPrimitive.GetFaceNormal( largestFace );
						// Without an opposite large face, the bottom normal is taken as the
						// reverse of the top.
						Point b = -faceNormal;
						if ( largestFace2 != null ) {
							b = RevitPrimitive.GetFaceNormal( largestFace2 );
						}
						foreach ( object obj2 in solid.Faces ) {
							Face face = (Face)obj2;
							Point faceNormal2 = RevitPrimitive.GetFaceNormal( face );
							Point b2 = Point.ZVector;
							double num = Point.Dot( faceNormal2, b2 );
							if ( faceNormal2.IsNear( faceNormal ) == false && faceNormal2.IsNear( b ) == false && Calc.IsNearZero( num ) == false ) {
								Debugger.AddWarning( LanguageText.RevitElements.WarningMessage01, sourceElement );
								Dictionary<int, PointArray> result = null;
								return result;
							}
						}
					}
				}
			}
			// Maps local plane coordinates onto world axes; used together with the move to
			// surfaceCenter below.
			Matrix matrix = Matrix.FromPlane( surfaceNormal, surfaceVector );
			List<PointArray> list2 = new List<PointArray>();
			foreach ( Solid solid in solidList ) {
				Face largestFace = RevitStructure.GetLargestFace( surfaceNormal, solid );
				if ( largestFace == null ) {
					continue;
				}
				Face largestFace2 = RevitStructure.GetLargestFace( -surfaceNormal, solid );
				// One edge list per large face found: two when the solid has faces on both sides.
				int num2;
				if ( largestFace2 != null ) {
					num2 = 2;
				} else {
					num2 = 1;
				}
				List<Point2DArray>[] array = new List<Point2DArray>[num2];
				for ( int i = 0; i < array.Length; i++ ) {
					array[i] = new List<Point2DArray>();
				}
				List<Point2DArray> list3 = new List<Point2DArray>();
				RevitPrimitive.CreateEdge2DArrays( largestFace, surfaceCenter, surfaceNormal, surfaceVector, array[0], list3 );
				if ( array.Length == 2 ) {
					RevitPrimitive.CreateEdge2DArrays( largestFace2, surfaceCenter, surfaceNormal, surfaceVector, array[1], list3 );
				}
				List<Point2DArray> list4 = new List<Point2DArray>();
				Polyface polyface = new Polyface();
				polyface.Point = surfaceCenter;
				polyface.Normal = surfaceNormal;
				polyface.Vector = surfaceVector;
				// For walls, each side's loops are bounded by their axis-aligned box in plane
				// coordinates. The box is passed to Opening with the loops after Expend(0.1). The
				// first result becomes the main outline and the rest become extra loops.
				if ( typeof( Wall ).IsInstanceOfType( sourceElement ) ) {
					for ( int j = 0; j < array.Length; j++ ) {
						List<Point2DArray> list5 = array[j];
						if ( list5.Count != 0 ) {
							// For example, loops spanning x 0..2 and 3..5 with y 0..1 give corners
							// (5,1) and (0,0).
							Point2D point2D = list5[0].Maximum();
							Point2D point2D2 = list5[0].Minimum();
							for ( int k = 1; k < list5.Count; k++ ) {
								Point2D pt = list5[k].Maximum();
								point2D.Maximize( pt );
								Point2D pt2 = list5[k].Minimum();
								point2D2.Minimize( pt2 );
							}
							Polyface polyface2 = new Polyface();
							polyface2.Point = surfaceCenter;
							polyface2.Normal = surfaceNormal;
							polyface2.Vector = surfaceVector;
							polyface2.Vertexs.Add( point2D );
							Point2D point = new Point2D( point2D2.X, point2D.Y );
							polyface2.Vertexs.Add( point );
							polyface2.Vertexs.Add( point2D2 );
							Point2D point2 = new Point2D( point2D.X, point2D2.Y );
							polyface2.Vertexs.Add( point2 );
							// Orientation is forced before Opening, as it is for the main outline
							// before Combine.
							if ( polyface2.Vertexs.IsClockwise() ) {
								polyface2.Vertexs.Reverse();
							}
							for ( int k = 0; k < list5.Count; k++ ) {
								list5[k] = list5[k].Expend( 0.1 );
							}
							foreach ( Polyface item in polyface2.Opening( list5, null ) ) {
								if ( polyface.Vertexs.Count == 0 ) {
									polyface.Vertexs.Add( item.Vertexs );
								} else {
									list4.Add( item.Vertexs );
								}
							}
						}
					}
				}
				// Loops from list3 take Expend(-0.1); the first one becomes the main outline only
				// when the wall step produced none.
				for ( int j = 0; j < list3.Count; j++ ) {
					Point2DArray item2 = list3[j].Expend( -0.1 );
					if ( polyface.Vertexs.Count == 0 ) {
						polyface.Vertexs.Add( item2 );
					} else {
						list4.Add( item2 );
					}
				}
				if ( polyface.Vertexs.Count != 0 ) {
					List<Polyface> list6;
					// Combine works on the outline and the extra loops; dictionary2 maps a result
					// index to the loops passed to Opening for that result, and results without an
					// entry go through unchanged.
					if ( list4.Count != 0 ) {
						if ( polyface.Vertexs.IsClockwise() ) {
							polyface.Vertexs.Reverse();
						}
						Dictionary<int, List<Point2DArray>> dictionary2 = new Dictionary<int, List<Point2DArray>>();
						List<Polyface> list7 = polyface.Combine( list4, dictionary2, null );
						List<Polyface> list8 = new List<Polyface>();
						for ( int l = 0; l < list7.Count; l++ ) {
							List<Point2DArray> list9;
							if ( dictionary2.TryGetValue( l, out list9 ) ) {
								list8.AddRange( list7[l].Opening( list9, null ) );
							} else {
								list8.Add( list7[l] );
							}
						}
						list6 = list8;
					} else {
						list6 = new List<Polyface>();
						list6.Add( polyface );
					}
					foreach ( Polyface polyface3 in list6 ) {
						// Expend(0.1) is applied to each result, then points lying on a straight
						// line within 0.001 are dropped before conversion to 3D.
						Point2DArray point2DArray = polyface3.Vertexs.Expend( 0.1 );
						point2DArray.RemoveOnLinePoint( true, 0.001 );
						PointArray pointArray = new PointArray();
						foreach ( Point2D point2D3 in point2DArray ) {
							Point item3 = point2D3.ToPoint();
							pointArray.Add( item3 );
						}
						// A self-crossing outline aborts the whole call with a warning, not only
						// this outline.
						if ( pointArray.IsCrossAreaXY() ) {
							Debugger.AddWarning( LanguageText.RevitElements.WarningMessage02, sourceElement );
							return null;
						}
						// Rotate into the surface frame, then translate so the local origin lands
						// on surfaceCenter.
						pointArray.op_MultiplicationAssignment( matrix );
						pointArray.Move( surfaceCenter );
						// With a board thickness, a wall is rejected when any wall sweep point
						// lies closer to the surface plane than half the thickness less 0.1;
						// thickness 20 gives a limit of 9.9. A sweep with no geometry or no solids
						// also rejects it.
						if ( typeof( Wall ).IsInstanceOfType( sourceElement ) && thicknessOfBoard != 0 ) {
							Options geometryOptions = sourceElement.Document.Application.Create.NewGeometryOptions();
							geometryOptions.DetailLevel = ViewDetailLevel.Fine;
							double num3 = thicknessOfBoard * 0.5 - 0.1;
							List<ElementId> wallSweepElements = RevitContents.GetWallSweepElements( sourceElement );
							if ( wallSweepElements != null && wallSweepElements.Count > 0 ) {
								bool failed = false;
								foreach ( ElementId elementId2 in wallSweepElements ) {
									WallSweep wallSweep = sourceElement.Document.GetElement( elementId2 ) as WallSweep;
									if ( wallSweep != null ) {
										GeometryElement geometry = wallSweep.get_Geometry( geometryOptions );
										if ( geometry == null ) {
											failed = true;
											break;
										}
										List<Solid> list10 = new List<Solid>();
										List<Mesh> meshList = new List<Mesh>();
										RevitElement.GetSolidAndMeshList( wallSweep, geometry, list10, meshList );
										bool flag;
										if ( list10.Count > 0 ) {
											flag = true;
										} else {
											flag = false;
										}
										if ( flag == false ) {
											failed = true;
											break;
										}
										foreach ( Solid solid2 in list10 ) {
											foreach ( object obj3 in solid2.Faces ) {
												Face face2 = (Face)obj3;
												foreach ( object obj4 in face2.EdgeLoops ) {
													EdgeArray edgeArray = (EdgeArray)obj4;
													foreach ( object obj5 in RevitPrimitive.CreatePointArray( edgeArray ) ) {
														Point point3 = (Point)obj5;
														double num4 = Math.Abs( Point.Dot( point3 - surfaceCenter, surfaceNormal ) );
														if ( num4 < num3 ) {
															Dictionary<int, PointArray> result = null;
															return result;
														}
													}
												}
											}
										}
									}
								}
								if ( failed ) {
									return null;
								}
							}
						}
						list2.Add( pointArray );
					}
				}
			}
			// Second in-plane axis, so insert centres are projected into the same x/y frame as the
			// outlines.
			Point point4 = Point.Cross( surfaceNormal, surfaceVector );
			Point oy = point4.UnitVector();
			for ( int l = 0; l < list2.Count; l++ ) {
				Point2DArray openingPoints = Polyface.CreateOpeningPoints( list2[l], surfaceCenter, surfaceNormal, surfaceVector );
				bool flag2 = false;
				for ( int m = 0; m < list.Count; m++ ) {
					Element element2 = list[m];
					if ( typeof( FamilyInstance ).IsInstanceOfType( element2 ) ) {
						BoundingBoxXYZ boundingBox = element2.get_BoundingBox( null );
						// Bounding-box centre, scaled by 304.8 from feet to millimetres.
						Point value = RevitPrimitive.CreatePoint( boundingBox.Min + boundingBox.Max ) * 0.5 * 304.8;
						Point2D point2D4 = default(Point2D);
						point2D4.X = Point.Dot( value - surfaceCenter, surfaceVector );
						point2D4.Y = Point.Dot( value - surfaceCenter, oy );
						SpatialResult spatials = openingPoints.Spatial( point2D4 );
						// The outline is claimed by the first insert whose centre tests as Inside,
						// Edge or Vertex against it.
						if ( ( spatials & ( SpatialResult.Inside | SpatialResult.Edge | SpatialResult.Vertex ) ) != 0 ) {
							dictionary[element2.Id.IntegerValue] = list2[l];
							// Removing the claimed outline and stepping l back keeps the next
							// outline from being skipped. Each outline goes to at most one insert,
							// but a later outline can overwrite the key of the same insert.
							list2.RemoveAt( l );
							l--;
							flag2 = true;
							break;
						}
					}
				}
			}
			// Unmatched outlines get keys starting at 2147483648 cast to int, which is
			// int.MinValue; three leftovers get -2147483648, -2147483647 and -2147483646.
			uint num5 = 2147483648U;
			foreach ( PointArray value2 in list2 ) {
				dictionary[unchecked( (int)num5 )] = value2;
				num5 += 1U;
			}
			return dictionary;
		}

		/// <summary>
		/// Passes zero thickness, which skips the wall sweep check.
		/// </summary>
		public static Dictionary<int, PointArray> GetOpenings( Element sourceElement, Point surfaceCenter, Point surfaceNormal, Point surfaceVector, List<Solid> solidList ) {
			return RevitBoard.GetOpenings( sourceElement, surfaceCenter, surfaceNormal, surfaceVector, solidList, 0 );
		}
	}
}
