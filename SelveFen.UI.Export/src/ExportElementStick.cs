/*
 * Turns a Revit family instance for a linear member into export data: swept structures made of a
 * profile along a sweep curve, plus polygon meshes for geometry that cannot be described that way.
 * Initialize gathers solids and meshes from the instance and its components while an optional
 * unjoin sub-transaction is open, then hands the instance's own solids and meshes to
 * InitializeStructure. InitializeStructure tries the family mapping table first. If the mapping
 * fails and the sweep curve is a straight line, it matches the cut solids against profiles taken
 * from the uncut original geometry; otherwise it writes the raw shapes as meshes. Every path
 * writes into the inherited revitElement.Geometries and revitElement.Structures lists. Subclasses
 * supply the sweep curve, the instance axes and IsSupportProfile; the base IsSupportProfile
 * returns false, so the geometry path accepts no profile unless a subclass overrides it.
 */
namespace SelveFen.UI.Export
{
    // 線材の基底クラス
    public abstract class ExportElementStick : ExportElement
    {
        // 部材をマッピングするかどうか
        protected bool mappingStructure;

        // コンストラクタ
        public ExportElementStick()
        {
        }

        // 初期化
        public override bool Initialize(Autodesk.Revit.DB.Element sourceElement)
        {
            // If base initialization fails, the method returns before any geometry is read and
            // before any sub-transaction is opened, so nothing needs cleanup.
            if (!(base.Initialize(sourceElement)))
            {
                return false;
            }

            // Only family instances are handled; the pattern also binds familyInstance, which the
            // rest of the method uses for component lookup and unjoining.
            if (!(sourceElement is Autodesk.Revit.DB.FamilyInstance familyInstance))
            {
                return false;
            }

            // Enter is paired with the Leave call after the finally block; exceptions from the try
            // body are caught below, so control still reaches Leave.
            BottleNeckChecker.Enter();
            // The sub-transaction is declared outside the try so the finally block can see it; it
            // stays null when unjoining is not requested, and then finally has nothing to end.
            Autodesk.Revit.DB.SubTransaction unjoinSubTransaction = (Autodesk.Revit.DB.SubTransaction)null;
            bool structures;
            try
            {
                // When the setting is on, a sub-transaction from ExportDocumentStructure is opened
                // for this instance, limited to HostObject types, and kept open while all geometry
                // below is read; the finally block ends it on both success and failure.
                if (ExportSettings.IsUnjoinFrame)
                {
                    unjoinSubTransaction = ExportDocumentStructure.BeginUnjoinCuttingElements(familyInstance, new System.Type[] { typeof(Autodesk.Revit.DB.HostObject) });
                }
                // These Fine-detail options are shared by every component except structural
                // framing family instances, which get their own view-based options below.
                Autodesk.Revit.DB.Options options = sourceElement!.Document.Application.Create.NewGeometryOptions();
                options.DetailLevel = Autodesk.Revit.DB.ViewDetailLevel.Fine;
                System.Collections.Generic.List<Autodesk.Revit.DB.Solid> solidList = new System.Collections.Generic.List<Autodesk.Revit.DB.Solid>();
                System.Collections.Generic.List<Autodesk.Revit.DB.Mesh> meshList = new System.Collections.Generic.List<Autodesk.Revit.DB.Mesh>();
                // The parentElement test below uses element ids to tell the instance itself apart
                // from the other components in this dictionary.
                System.Collections.Generic.Dictionary<string, Autodesk.Revit.DB.Element> elementList = ExportElement.GetComponents(familyInstance!);
                foreach (Autodesk.Revit.DB.Element element in elementList.Values)
                {
                    // Ids are compared as integers. The instance's own geometry is collected for
                    // structure recognition, while every other component's geometry is turned into
                    // meshes at once and never takes part in the sweep.
                    bool parentElement = element.Id.ToIntValue().Equals(((Autodesk.Revit.DB.Element)familyInstance).Id.ToIntValue());
                    Autodesk.Revit.DB.GeometryElement geometryElement = null;
                    // Structural framing family instances are read through the 3D view that
                    // ExportDocumentContents supplies, so their geometry follows that view's
                    // settings rather than the Fine detail level set above.
                    if (element is Autodesk.Revit.DB.FamilyInstance && element.Category.Id.ToIntValue().Equals((int)Autodesk.Revit.DB.BuiltInCategory.OST_StructuralFraming))
                    {
                        Autodesk.Revit.DB.View3D view3D = ExportDocumentContents.GetViewThreeDimensionalForRebar();
                        Autodesk.Revit.DB.Options detailOptions = sourceElement!.Document.Application.Create.NewGeometryOptions();
                        detailOptions.View = view3D;
                        geometryElement = element.get_Geometry(detailOptions);
                    }
                    else
                    {
                        geometryElement = element.get_Geometry(options);
                    }
                    // get_Geometry can return null, for example when nothing is visible in the
                    // given view; such a component then adds nothing.
                    if (geometryElement != (Autodesk.Revit.DB.GeometryElement)null)
                    {
                        System.Collections.Generic.List<Autodesk.Revit.DB.Solid> localSolidList = new System.Collections.Generic.List<Autodesk.Revit.DB.Solid>();
                        System.Collections.Generic.List<Autodesk.Revit.DB.Mesh> localMeshList = new System.Collections.Generic.List<Autodesk.Revit.DB.Mesh>();
                        // Each component's geometry is first split into local solid and mesh
                        // lists, so the next step can route all of it to one place: the shared
                        // lists or immediate mesh output.
                        ExportElement.GetSolidAndMeshList(element, geometryElement, localSolidList, localMeshList);
                        // Only the parent's solids and meshes go on to InitializeStructure; the
                        // later fallback or geometry path may still write them as meshes.
                        if (parentElement)
                        {
                            solidList.AddRange(localSolidList);
                            meshList.AddRange(localMeshList);
                        }
                        else
                        {
                            // A child component's solids and meshes become plain polygon meshes
                            // with the child's own document, whatever InitializeStructure later
                            // decides for the parent.
                            foreach (Autodesk.Revit.DB.Solid solid in localSolidList)
                            {
                                revitElement.Geometries.Add(ExportGeometryPolygonMesh.Create(element.Document, solid));
                            }
                            foreach (Autodesk.Revit.DB.Mesh mesh in localMeshList)
                            {
                                revitElement.Geometries.Add(ExportGeometryPolygonMesh.Create(element.Document, mesh));
                            }
                        }
                    }
                }
                // 構造
                structures = InitializeStructure(sourceElement, solidList, meshList) || revitElement.ContainsSolid();
            }
            catch (System.Exception exception)
            {
                // Any exception is logged against the source element and the element is reported
                // as failed. Geometries already added to revitElement before the exception are
                // kept.
                Debugger.AddException(exception, sourceElement);
                structures = false;
            }
            finally
            {
                // The unjoin sub-transaction is ended here so it never outlives this call, even
                // when geometry reading threw.
                if (unjoinSubTransaction != null)
                {
                    ExportDocumentStructure.EndUnjoinCuttingElements(unjoinSubTransaction);
                }
            }

            BottleNeckChecker.Leave();

            // The result is true when InitializeStructure succeeded, or when revitElement already
            // holds a solid, for example a child component's mesh. It is false after an exception.
            return structures;
        }

        // 構造を初期化
        public bool InitializeStructure(Autodesk.Revit.DB.Element sourceElement, System.Collections.Generic.List<Autodesk.Revit.DB.Solid> solidList, System.Collections.Generic.List<Autodesk.Revit.DB.Mesh> meshList)
        {
            // Non-instances are rejected, so the cast on the next line always yields a non-null
            // instance.
            if (!(sourceElement is Autodesk.Revit.DB.FamilyInstance))
            {
                return false;
            }
            Autodesk.Revit.DB.FamilyInstance familyInstance = sourceElement as Autodesk.Revit.DB.FamilyInstance;

            // カット形状がある場合
            bool structure = true;
            // Cutting void instances and opening elements are gathered together. Any entry marks
            // the member as cut, which skips sweep recognition and sends its shapes to mesh
            // output. Example: one opening and no voids gives Count 1, so structure becomes false.
            System.Collections.Generic.List<Autodesk.Revit.DB.ElementId> cuttingVoidElements = new System.Collections.Generic.List<Autodesk.Revit.DB.ElementId>();
            cuttingVoidElements.AddRange(Autodesk.Revit.DB.InstanceVoidCutUtils.GetCuttingVoidInstances(familyInstance));
            cuttingVoidElements.AddRange(ExportDocumentContents.GetOpeningElements(familyInstance));
            if (cuttingVoidElements.Count > 0)
            {
                structure = false;
            }

            // 掃引線を作る
            SelveFen.Geometries.RevitCurve sweepCurve = this.CreateSweepCurve(familyInstance);
            // 掃引線がとれない
            if (structure)
            {
                // With no cut, the member still needs a sweep curve; a null curve also leads to
                // mesh output.
                structure = sweepCurve != null;
            }

            // マッピングについて
            bool mapping = false;
            // The subclass derives the section plane's normal and in-plane vector from the
            // instance and the curve; both profile paths use them to place sections.
            if (structure)
            {
                DotCAD.Math.Point instanceNormal = this.GetInstanceNormal(familyInstance, sweepCurve);
                DotCAD.Math.Point instanceVector = this.GetInstanceVector(familyInstance, sweepCurve);

                // マッピング
                mapping = this.InitializeStructure_Mapping(familyInstance, solidList, meshList, sweepCurve, instanceNormal, instanceVector);

                // 直線の場合は形状から作る
                if (!(mapping))
                {
                    // The geometry path runs only for straight sweep lines. It writes unmatched
                    // solids and all meshes itself, so mapping is set true even if no solid
                    // matched and the fallback below must not run again.
                    if (sweepCurve is SelveFen.Geometries.RevitLine revitLine)
                    {
                        this.InitializeStructure_Geometry(familyInstance, solidList, meshList, revitLine, instanceNormal, instanceVector);
                        mapping = true;
                    }
                }
            }

            // 断面を取れない場合
            if (!(mapping))
            {
                // 形を出力する
                foreach (Autodesk.Revit.DB.Solid solid in solidList)
                {
                    // Fallback when neither path described the member: every parent solid and mesh
                    // is written as a polygon mesh.
                    revitElement.Geometries.Add(ExportGeometryPolygonMesh.Create(sourceElement.Document, solid));
                }
                foreach (Autodesk.Revit.DB.Mesh mesh in meshList)
                {
                    revitElement.Geometries.Add(ExportGeometryPolygonMesh.Create(sourceElement.Document, mesh));
                }
                // The fallback result depends only on solids. Example: a cut member with 0 solids
                // and 2 meshes still writes both meshes but returns false.
                structure = solidList.Count != 0;
            }

            // After a mapping or geometry path, structure stays true; after the fallback, it is
            // the solid count check above.
            return structure;
        }

        // 構造を初期化（Geometryから）
        private SelveFen.Geometries.RevitLoop InitializeStructure_Geometry_CreateOriginalProfile(
            Autodesk.Revit.DB.Solid solidOriginal, SelveFen.Geometries.RevitLine sweepLine, DotCAD.Math.Point normal, DotCAD.Math.Point vector)
        {
            // The uncut solid is first tried as a sweep along the original instance normal, with
            // the original vector and an empty base point. If that works, the polyface is placed
            // again at the current axes and the start of the sweep line further below.
            DotCAD.Math.Polyface polyface = GeometryUtils.GetSweptPolyface(solidOriginal, this.GetOriginalInstanceNormal(), this.GetOriginalInstanceVector(), DotCAD.Math.Point.Empty, true);
            SelveFen.Geometries.RevitLoop profile = null;
            if (polyface == null)
            {
                // With no sweep found, a hollow box section is tried instead. It needs the largest
                // face facing the original normal and the largest face facing the opposite way.
                Autodesk.Revit.DB.Face face1 = ExportDocumentStructure.GetLargestFace(this.GetOriginalInstanceNormal(), solidOriginal);
                if (face1 == (Autodesk.Revit.DB.Face)null)
                {
                    return null;
                }
                DotCAD.Math.Point2DArrayArray outer1 = new DotCAD.Math.Point2DArrayArray();
                DotCAD.Math.Point2DArrayArray inner1 = new DotCAD.Math.Point2DArrayArray();
                GeometryUtils.CreateEdge2DArrays(face1, DotCAD.Math.Point.Empty, this.GetOriginalInstanceNormal(), this.GetOriginalInstanceVector(), outer1, inner1);
                // Each end face must give exactly one outer loop and one inner loop, which rules
                // out solid or multi-void sections.
                if (outer1.Count != 1 || inner1.Count != 1)
                {
                    return null;
                }
                Autodesk.Revit.DB.Face face2 = ExportDocumentStructure.GetLargestFace(-this.GetOriginalInstanceNormal(), solidOriginal);
                if (face2 == (Autodesk.Revit.DB.Face)null)
                {
                    return null;
                }
                DotCAD.Math.Point2DArrayArray outer2 = new DotCAD.Math.Point2DArrayArray();
                DotCAD.Math.Point2DArrayArray inner2 = new DotCAD.Math.Point2DArrayArray();
                GeometryUtils.CreateEdge2DArrays(face2, DotCAD.Math.Point.Empty, this.GetOriginalInstanceNormal(), this.GetOriginalInstanceVector(), outer2, inner2);
                if (outer2.Count != 1 || inner2.Count != 1)
                {
                    return null;
                }
                DotCAD.Math.Rectangle rectangle1;
                rectangle1 = default(DotCAD.Math.Rectangle);
                // All four loops (outer and inner at both ends) must be rectangles; one failure is
                // enough to give up.
                if (!(outer1[0].TryGetRectangle(ref rectangle1)))
                {
                    return null;
                }
                DotCAD.Math.Rectangle rectangle2;
                rectangle2 = default(DotCAD.Math.Rectangle);
                if (!(outer2[0].TryGetRectangle(ref rectangle2)))
                {
                    return null;
                }
                DotCAD.Math.Rectangle rectangle3;
                rectangle3 = default(DotCAD.Math.Rectangle);
                if (!(inner1[0].TryGetRectangle(ref rectangle3)))
                {
                    return null;
                }

                DotCAD.Math.Rectangle rectangle4;
                rectangle4 = default(DotCAD.Math.Rectangle);
                if (!(inner2[0].TryGetRectangle(ref rectangle4)))
                {
                    return null;
                }

                // The inner and outer rectangles on each face must share centre and direction in
                // the section plane, and the two faces must match each other, so the hole is
                // centred and both ends line up.
                if (!rectangle1.Center.IsNearXY(rectangle3.Center))
                {
                    return null;
                }
                if (!rectangle2.Center.IsNearXY(rectangle4.Center))
                {
                    return null;
                }
                if (!rectangle1.Center.IsNearXY(rectangle2.Center))
                {
                    return null;
                }
                if (!rectangle1.Vector.IsNearXY(rectangle3.Vector))
                {
                    return null;
                }
                if (!rectangle2.Vector.IsNearXY(rectangle4.Vector))
                {
                    return null;
                }
                if (!rectangle1.Vector.IsNearXY(rectangle2.Vector))
                {
                    return null;
                }

                // 比較条件となる基本的な矩形かどうか
                if (!DotCAD.Math.Calc.IsNearValue(rectangle1.Width - rectangle3.Width, rectangle1.Height - rectangle3.Height))
                {
                    return null;
                }
                if (!DotCAD.Math.Calc.IsNearValue(rectangle2.Width - rectangle4.Width, rectangle2.Height - rectangle4.Height))
                {
                    return null;
                }
                if (!DotCAD.Math.Calc.IsNearValue(rectangle1.Width - rectangle3.Width, rectangle2.Width - rectangle4.Width))
                {
                    return null;
                }

                // The matrix maps the 2D rectangle from the section plane into the plane of normal
                // and vector; adding the sweep line's start point puts the section at the start of
                // the line.
                DotCAD.Math.Matrix matrix = DotCAD.Math.Matrix.FromPlane(normal, vector);
                SelveFen.Geometries.RevitShapeOfOType shape = new SelveFen.Geometries.RevitShapeOfOType();
                shape.Shape.BasePoint = rectangle1.Center * matrix + sweepLine.PointS;
                shape.Shape.Vector = rectangle1.Vector * matrix;
                shape.Shape.Normal = rectangle1.Normal * matrix;
                shape.Shape.Width = rectangle1.Width;
                shape.Shape.Height = rectangle1.Height;
                // Flange thickness is half the width difference: outer 200 and inner 180 give (200
                // - 180) * 0.5 = 10.
                shape.Shape.FlangeThickness = (rectangle1.Width - rectangle3.Width) * 0.5;
                profile = shape;
            }
            else
            {
                polyface.Normal = normal;
                polyface.Vector = vector;
                polyface.Point = sweepLine.PointS;
                // The polyface taken from the original axes is placed on the current axes at the
                // sweep start before it becomes a profile loop.
                profile = ExportGeometryLoop.CreateFromPolyface(polyface);
            }
            if (profile == null)
            {
                return null;
            }
            // Profiles of a kind the subclass does not accept are dropped; with the base
            // IsSupportProfile, every profile is dropped here.
            if (!(this.IsSupportProfile(profile.GeometryType)))
            {
                return null;
            }
            return profile;
        }

        // 構造を初期化（Geometryから）
        private bool InitializeStructure_Geometry_AddStructure(
            Autodesk.Revit.DB.Solid solid, System.Collections.Generic.List<SelveFen.Geometries.RevitLoop> profileListOriginal, SelveFen.Geometries.RevitLine sweepLine, DotCAD.Math.Point normal, DotCAD.Math.Point vector)
        {
            // The cut solid, as it stands in the model, is tested as a sweep in the current axes
            // with its base at the sweep start. Unlike the original-profile step, it has no
            // hollow-rectangle fallback.
            DotCAD.Math.Polyface polyface = GeometryUtils.GetSweptPolyface(solid, normal, vector, sweepLine.PointS, false);
            if (polyface == null)
            {
                return false;
            }
            SelveFen.Geometries.RevitLoop profile = ExportGeometryLoop.CreateFromPolyface(polyface);
            if (profile == null)
            {
                return false;
            }

            // 参照元と近い場合は、対応する鉄骨を作成する
            int index = -1;
            // A linear search takes the first original profile that is near this one; matching
            // sets index, and the match is later removed so later solids cannot reuse it.
            for (int i = 0; i < profileListOriginal.Count; i++)
            {
                SelveFen.Geometries.RevitLoop profileOriginal = profileListOriginal[i];
                // The section found in a hollow box may come back as a plain rectangle. It is
                // compared with a rectangle copy of the O-type outline, without its rounded
                // corners, using the same centre, axes and size.
                if (profileOriginal is SelveFen.Geometries.RevitShapeOfOType && profile is SelveFen.Geometries.RevitRectangle)
                {   // OTypeなら矩形と似た形状
                    SelveFen.Geometries.RevitShapeOfOType shapeOfOType = profileOriginal as SelveFen.Geometries.RevitShapeOfOType;
                    // 角丸を外して近いかどうか
                    SelveFen.Geometries.RevitRectangle rectangleOfOType = new SelveFen.Geometries.RevitRectangle();
                    rectangleOfOType.Shape.Center = shapeOfOType.Shape.BasePoint;
                    rectangleOfOType.Shape.Vector = shapeOfOType.Shape.Vector;
                    rectangleOfOType.Shape.Normal = shapeOfOType.Shape.Normal;
                    rectangleOfOType.Shape.Width = shapeOfOType.Shape.Width;
                    rectangleOfOType.Shape.Height = shapeOfOType.Shape.Height;
                    if (profile.IsNearGeometry(rectangleOfOType, false))
                    {
                        // On a match, the O-type original is cloned so its flange thickness is
                        // kept, and its base point moves to the centre of the rectangle found in
                        // the cut solid.
                        SelveFen.Geometries.RevitShapeOfOType newProfile = (shapeOfOType as SelveFen.Geometries.RevitGeometry).Clone() as SelveFen.Geometries.RevitShapeOfOType;
                        newProfile.Shape.BasePoint = (profile as SelveFen.Geometries.RevitRectangle).Shape.Center;
                        profile = newProfile;
                        index = i;
                        break;
                    }
                }
                else
                {
                    if (profile.IsNearGeometry(profileOriginal, false))
                    {
                        index = i;
                        break;
                    }
                }
            }
            // When no original profile matches, the caller writes this solid as a mesh instead.
            if (index < 0)
            {   // 引っかからなかった
                return false;
            }

            // 梁かどうか
            bool isBeam = (revitElement.ElementType == SelveFen.Documents.ElementTypes.Beam);
            double startSetBack = 0.0;
            DotCAD.Math.Point startSetNormal = DotCAD.Math.Point.Empty;
            double endSetBack = 0.0;
            DotCAD.Math.Point endSetNormal = DotCAD.Math.Point.Empty;
            // Setback lengths and end-cut normals at both ends are worked out from the sweep line,
            // the matched profile, this solid and whether the element is a beam.
            ExportDocumentStructure.ComputeSetBack(sweepLine, profile, isBeam, solid, out startSetBack, out startSetNormal, out endSetBack, out endSetNormal);

            SelveFen.Documents.RevitSwept structure = SelveFen.Documents.RevitStructure.CreateStructure(SelveFen.Documents.StructureTypes.Swept) as SelveFen.Documents.RevitSwept;
            structure.Profile = profile;
            // The sweep line is cloned so each structure owns its own curve; several solids of one
            // instance share the same sweepLine object.
            structure.SweepCurve = ((sweepLine as SelveFen.Geometries.RevitGeometry).Clone() as SelveFen.Geometries.RevitCurve);
            structure.StartSetBack = startSetBack;
            structure.StartSetNormal = startSetNormal;
            structure.EndSetBack = endSetBack;
            structure.EndSetNormal = endSetNormal;
            revitElement.Structures.Add(structure);

            // Removing the match means each original profile backs at most one structure. Example:
            // two identical cut solids and one original profile give one swept structure and one
            // mesh.
            profileListOriginal.RemoveAt(index);
            return true;
        }

        // 構造を初期化（Geometryから）
        public void InitializeStructure_Geometry(Autodesk.Revit.DB.FamilyInstance familyInstance, System.Collections.Generic.List<Autodesk.Revit.DB.Solid> solidList, System.Collections.Generic.List<Autodesk.Revit.DB.Mesh> meshList, SelveFen.Geometries.RevitLine sweepLine, DotCAD.Math.Point normal, DotCAD.Math.Point vector)
        {
            // Profiles are built from GetOriginalGeometry, the family geometry before model cuts,
            // so the cut solids from Initialize can be compared with their uncut shape.
            Autodesk.Revit.DB.Options options = familyInstance!.Document.Application.Create.NewGeometryOptions();
            options.DetailLevel = Autodesk.Revit.DB.ViewDetailLevel.Fine;
            System.Collections.Generic.List<Autodesk.Revit.DB.Solid> solidListOriginal = new System.Collections.Generic.List<Autodesk.Revit.DB.Solid>();
            // Only original solids are gathered; the mesh list argument is null because meshes
            // cannot be turned into profiles.
            ExportElement.GetSolidAndMeshList(familyInstance, familyInstance.GetOriginalGeometry(options), solidListOriginal, null);
            System.Collections.Generic.List<SelveFen.Geometries.RevitLoop> profileListOriginal = new System.Collections.Generic.List<SelveFen.Geometries.RevitLoop>();
            foreach (Autodesk.Revit.DB.Solid solid in solidListOriginal)
            {
                // Original solids that give no supported profile are skipped, so the candidate
                // list may be shorter than the solid list, or empty.
                SelveFen.Geometries.RevitLoop profile = this.InitializeStructure_Geometry_CreateOriginalProfile(solid, sweepLine, normal, vector);
                if (profile == null)
                {
                    continue;
                }
                profileListOriginal.Add(profile);
            }
            // Each cut solid either becomes a swept structure or is written as a mesh. With the
            // debug setting on, a matched solid is also written as a mesh marked Replaced.
            foreach (Autodesk.Revit.DB.Solid solid in solidList)
            {
                if (this.InitializeStructure_Geometry_AddStructure(solid, profileListOriginal, sweepLine, normal, vector))
                {
                    if (ExportSettings.DebugMustExportSolids)
                    {
                        SelveFen.Geometries.RevitPolygonMesh polygonMesh = ExportGeometryPolygonMesh.Create(familyInstance.Document, solid);
                        polygonMesh.Replaced = true;
                        revitElement.Geometries.Add(polygonMesh);
                    }
                }
                else
                {
                    // 掃引ではなかった場合は、このジオメトリを素直に追加する
                    revitElement.Geometries.Add(ExportGeometryPolygonMesh.Create(familyInstance.Document, solid));
                }
            }
            // Meshes never take part in matching and are written as polygon meshes unchanged.
            foreach (Autodesk.Revit.DB.Mesh mesh in meshList)
            {
                revitElement.Geometries.Add(ExportGeometryPolygonMesh.Create(familyInstance.Document, mesh));
            }
        }

        // 構造を初期化（Mappingから）
        private void InitializeStructure_Mapping_CreateRectangleProfile(
            System.Collections.Generic.Dictionary<ExportFamilyMapping.MappingParameter, System.Object> parameterValues, SelveFen.Geometries.RevitCurve sweepCurve, DotCAD.Math.Point normal, DotCAD.Math.Point vector, SelveFen.Documents.RevitSwept swept, ref SelveFen.Geometries.RevitLoop profile, ref SelveFen.Geometries.RevitLoop profileOfHaunchS, ref SelveFen.Geometries.RevitLoop profileOfHaunchE)
        {   // uvw座標が常に真っすぐとは限らないため、vectorに傾斜を吸収させる
            // baseVector is the unit cross product of normal and vector, the third direction of
            // the section plane. Vertical offsets and the beam half-height shift move along it,
            // while horizontal offsets move along vector.
            DotCAD.Math.Point baseVector = DotCAD.Math.Point.Cross(normal, vector).UnitVector();
            DotCAD.Math.Rectangle rectangle = new DotCAD.Math.Rectangle();
            rectangle.Center = sweepCurve.PointS;
            rectangle.Vector = vector;
            rectangle.Normal = normal;
            DotCAD.Math.Rectangle haunchOfStart = new DotCAD.Math.Rectangle();
            haunchOfStart.Center = sweepCurve.PointS;
            haunchOfStart.Vector = vector;
            haunchOfStart.Normal = normal;
            DotCAD.Math.Rectangle haunchOfEnd = new DotCAD.Math.Rectangle();
            haunchOfEnd.Center = sweepCurve.PointE;
            haunchOfEnd.Vector = vector;
            haunchOfEnd.Normal = normal;
            // Parameters are applied one at a time. Length and the two offsets change the caller's
            // sweepCurve in place, and that same object is later stored in the swept structure.
            foreach (ExportFamilyMapping.MappingParameter mappingParameter in parameterValues.Keys)
            {
                System.Object value = parameterValues[mappingParameter];
                switch (mappingParameter)
                {
                    // Values are unboxed as double, so a mapping value of any other boxed type
                    // throws InvalidCastException here.
                    case ExportFamilyMapping.MappingParameter.Width:
                        rectangle.Width = (double)value;
                        break;
                    case ExportFamilyMapping.MappingParameter.Height:
                        rectangle.Height = (double)value;
                        break;
                    case ExportFamilyMapping.MappingParameter.Length:
                        sweepCurve.Length = (double)value;
                        break;
                    // A vertical offset moves the sweep curve, the main section and, for haunches,
                    // both haunch sections by the same amount, so they stay aligned.
                    case ExportFamilyMapping.MappingParameter.OffsetOfVertical:
                        {
                            sweepCurve.Move(baseVector * (double)value);
                            rectangle.Center += baseVector * (double)value;
                            if (swept is SelveFen.Documents.RevitHaunch)
                            {
                                haunchOfStart.Center += baseVector * (double)value;
                                haunchOfEnd.Center += baseVector * (double)value;
                            }
                            break;
                        }
                    case ExportFamilyMapping.MappingParameter.OffsetOfHorizontal:
                        {
                            // On an arc, a horizontal offset changes the radius instead of moving
                            // the curve, with the sign set by the arc normal's Z. Example: radius
                            // 10 and offset 0.5 give 9.5 when Z > 0, otherwise 10.5. The section
                            // centre still moves along vector.
                            if (sweepCurve is SelveFen.Geometries.RevitArc)
                            {
                                SelveFen.Geometries.RevitArc arc = sweepCurve as SelveFen.Geometries.RevitArc;
                                if (arc.Shape.Normal.Z > 0)
                                    arc.Shape.Radius -= (double)value;
                                else
                                    arc.Shape.Radius += (double)value;
                            }
                            else
                            {
                                sweepCurve.Move(vector * (double)value);
                            }
                            rectangle.Center += vector * (double)value;
                            if (swept is SelveFen.Documents.RevitHaunch)
                            {
                                haunchOfStart.Center += vector * (double)value;
                                haunchOfEnd.Center += vector * (double)value;
                            }
                            break;
                        }
                    // Left parameters set the start haunch and Right parameters the end haunch;
                    // for a plain swept structure they are ignored.
                    case ExportFamilyMapping.MappingParameter.WidthOfLeft:
                        if (swept is SelveFen.Documents.RevitHaunch)
                        {
                            haunchOfStart.Width = (double)value;
                        }
                        break;
                    case ExportFamilyMapping.MappingParameter.HeightOfLeft:
                        if (swept is SelveFen.Documents.RevitHaunch)
                        {
                            haunchOfStart.Height = (double)value;
                        }
                        break;
                    // A left offset moves the start haunch centre against its own Vector, the
                    // reverse of the horizontal offset sign.
                    case ExportFamilyMapping.MappingParameter.OffsetOfLeft:
                        if (swept is SelveFen.Documents.RevitHaunch)
                        {
                            haunchOfStart.Center -= haunchOfStart.Vector * (double)value;
                        }
                        break;
                    case ExportFamilyMapping.MappingParameter.LengthOfLeft:
                        if (swept is SelveFen.Documents.RevitHaunch)
                        {
                            SelveFen.Documents.RevitHaunch haunch = swept as SelveFen.Documents.RevitHaunch;
                            // The haunch length at the start is stored on the structure directly,
                            // since the Rectangle has no length.
                            haunch.LengthOfHaunchS = (double)value;
                        }
                        break;
                    case ExportFamilyMapping.MappingParameter.WidthOfRight:
                        if (swept is SelveFen.Documents.RevitHaunch)
                        {
                            haunchOfEnd.Width = (double)value;
                        }
                        break;
                    case ExportFamilyMapping.MappingParameter.HeightOfRight:
                        if (swept is SelveFen.Documents.RevitHaunch)
                        {
                            haunchOfEnd.Height = (double)value;
                        }
                        break;
                    case ExportFamilyMapping.MappingParameter.OffsetOfRight:
                        if (swept is SelveFen.Documents.RevitHaunch)
                        {
                            haunchOfEnd.Center -= haunchOfEnd.Vector * (double)value;
                        }
                        break;
                    case ExportFamilyMapping.MappingParameter.LengthOfRight:
                        if (swept is SelveFen.Documents.RevitHaunch)
                        {
                            SelveFen.Documents.RevitHaunch haunch = swept as SelveFen.Documents.RevitHaunch;
                            haunch.LengthOfHaunchE = (double)value;
                        }
                        break;
                    // The fixed setback parameters are not applied here; setbacks come from
                    // ComputeSetBack later.
                    case ExportFamilyMapping.MappingParameter.FixedSetBackOfStartS:
                    case ExportFamilyMapping.MappingParameter.FixedSetBackOfStartE:
                    case ExportFamilyMapping.MappingParameter.FixedSetBackOfEndS:
                    case ExportFamilyMapping.MappingParameter.FixedSetBackOfEndE:
                    default:
                        break;
                }
            }
            // A profile is made only when both width and height are nonzero; otherwise profile
            // keeps the caller's value, null from InitializeStructure_Mapping, and the mapping
            // fails.
            if (rectangle.Width != 0.0 && rectangle.Height != 0.0)
            {
                // 梁なら補正
                if (revitElement.ElementType == SelveFen.Documents.ElementTypes.Beam)
                {
                    // 左右中心となっているため
                    rectangle.Center -= baseVector * rectangle.Height * 0.5;
                    // Beam sections are shifted down by half their own height along baseVector.
                    // Example: height 0.6 moves the centre 0.3. A haunch with height still 0 is
                    // not shifted.
                    haunchOfStart.Center -= baseVector * haunchOfStart.Height * 0.5;
                    haunchOfEnd.Center -= baseVector * haunchOfEnd.Height * 0.5;
                }
                SelveFen.Geometries.RevitRectangle rectangleProfile = new SelveFen.Geometries.RevitRectangle();
                rectangleProfile.Shape = rectangle;
                profile = rectangleProfile;
                // Each haunch profile is made only when both of its sizes are set; otherwise that
                // ref stays null and the haunch carries no section at that end.
                if (haunchOfStart.Width != 0.0 && haunchOfStart.Height != 0.0)
                {
                    SelveFen.Geometries.RevitRectangle rectangleProfileOfHaunchS = new SelveFen.Geometries.RevitRectangle();
                    rectangleProfileOfHaunchS.Shape = haunchOfStart;
                    profileOfHaunchS = rectangleProfileOfHaunchS;
                }
                if (haunchOfEnd.Width != 0.0 && haunchOfEnd.Height != 0.0)
                {
                    SelveFen.Geometries.RevitRectangle rectangleProfileOfHaunchE = new SelveFen.Geometries.RevitRectangle();
                    rectangleProfileOfHaunchE.Shape = haunchOfEnd;
                    profileOfHaunchE = rectangleProfileOfHaunchE;
                }
            }
        }

        // 構造を初期化（Mappingから）
        private void InitializeStructure_Mapping_CreateShapeOfHTypeProfile(System.Collections.Generic.Dictionary<ExportFamilyMapping.MappingParameter, System.Object> parameterValues, SelveFen.Geometries.RevitCurve sweepCurve, DotCAD.Math.Point normal, DotCAD.Math.Point vector, ref SelveFen.Geometries.RevitLoop profile)
        {   // uvw座標が常に真っすぐとは限らないため、vectorに傾斜を吸収させる
            // Same placement rules as the rectangle builder: baseVector for vertical moves, vector
            // for horizontal moves, and the sweep curve is changed in place.
            DotCAD.Math.Point baseVector = DotCAD.Math.Point.Cross(normal, vector).UnitVector();
            DotCAD.Math.ShapeOfHType shapeOfHType = new DotCAD.Math.ShapeOfHType();
            shapeOfHType.BasePoint = sweepCurve.PointS;
            shapeOfHType.Vector = vector;
            shapeOfHType.Normal = normal;
            foreach (ExportFamilyMapping.MappingParameter mappingParameter in parameterValues.Keys)
            {
                System.Object value = parameterValues[mappingParameter];
                switch (mappingParameter)
                {
                    case ExportFamilyMapping.MappingParameter.Width:
                        shapeOfHType.Width = (double)value;
                        break;
                    case ExportFamilyMapping.MappingParameter.Height:
                        shapeOfHType.Height = (double)value;
                        break;
                    case ExportFamilyMapping.MappingParameter.Length:
                        sweepCurve.Length = (double)value;
                        break;
                    case ExportFamilyMapping.MappingParameter.WebThickness:
                        // WebThickness fills FlangeWidth and FlangeThickness fills FlangeHeight on
                        // the H shape.
                        shapeOfHType.FlangeWidth = (double)value;
                        break;
                    case ExportFamilyMapping.MappingParameter.FlangeThickness:
                        shapeOfHType.FlangeHeight = (double)value;
                        break;
                    case ExportFamilyMapping.MappingParameter.OffsetOfVertical:
                        {
                            sweepCurve.Move(baseVector * (double)value);
                            shapeOfHType.BasePoint += baseVector * (double)value;
                            break;
                        }
                    case ExportFamilyMapping.MappingParameter.OffsetOfHorizontal:
                        {
                            if (sweepCurve is SelveFen.Geometries.RevitArc)
                            {
                                SelveFen.Geometries.RevitArc arc = sweepCurve as SelveFen.Geometries.RevitArc;
                                if (arc.Shape.Normal.Z > 0)
                                    arc.Shape.Radius -= (double)value;
                                else
                                    arc.Shape.Radius += (double)value;
                            }
                            else
                            {
                                sweepCurve.Move(vector * (double)value);
                            }
                            shapeOfHType.BasePoint += vector * (double)value;
                            break;
                        }
                    default:
                        break;
                }
            }
            // As with the rectangle, both width and height must be nonzero or no profile is made;
            // the beam shift uses half the overall height.
            if (shapeOfHType.Width != 0.0 && shapeOfHType.Height != 0.0)
            {
                // 梁なら補正
                if (revitElement.ElementType == SelveFen.Documents.ElementTypes.Beam)
                {
                    // 左右中心となっているため
                    shapeOfHType.BasePoint -= baseVector * shapeOfHType.Height * 0.5;
                }
                SelveFen.Geometries.RevitShapeOfHType shapeOfHTypeProfile = new SelveFen.Geometries.RevitShapeOfHType();
                shapeOfHTypeProfile.Shape = shapeOfHType;
                profile = shapeOfHTypeProfile;
            }
        }

        // 構造を初期化（Mappingから）
        private void InitializeStructure_Mapping_CreateShapeOfOTypeProfile(System.Collections.Generic.Dictionary<ExportFamilyMapping.MappingParameter, System.Object> parameterValues, SelveFen.Geometries.RevitCurve sweepCurve, DotCAD.Math.Point normal, DotCAD.Math.Point vector, ref SelveFen.Geometries.RevitLoop profile)
        {   // uvw座標が常に真っすぐとは限らないため、vectorに傾斜を吸収させる
            // Same placement rules as the other builders; only size fields differ.
            DotCAD.Math.Point baseVector = DotCAD.Math.Point.Cross(normal, vector).UnitVector();
            DotCAD.Math.ShapeOfOType shapeOfOType = new DotCAD.Math.ShapeOfOType();
            shapeOfOType.BasePoint = sweepCurve.PointS;
            shapeOfOType.Vector = vector;
            shapeOfOType.Normal = normal;
            foreach (ExportFamilyMapping.MappingParameter mappingParameter in parameterValues.Keys)
            {
                System.Object value = parameterValues[mappingParameter];
                switch (mappingParameter)
                {
                    case ExportFamilyMapping.MappingParameter.Width:
                        shapeOfOType.Width = (double)value;
                        break;
                    case ExportFamilyMapping.MappingParameter.Height:
                        shapeOfOType.Height = (double)value;
                        break;
                    case ExportFamilyMapping.MappingParameter.Length:
                        sweepCurve.Length = (double)value;
                        break;
                    case ExportFamilyMapping.MappingParameter.WebThickness:
                        // WebThickness is the only thickness read for the O shape; the
                        // FlangeThickness parameter falls through to the ignored cases below.
                        shapeOfOType.FlangeThickness = (double)value;
                        break;
                    case ExportFamilyMapping.MappingParameter.OffsetOfVertical:
                        {
                            sweepCurve.Move(baseVector * (double)value);
                            shapeOfOType.BasePoint += baseVector * (double)value;
                            break;
                        }
                    case ExportFamilyMapping.MappingParameter.OffsetOfHorizontal:
                        {
                            if (sweepCurve is SelveFen.Geometries.RevitArc)
                            {
                                SelveFen.Geometries.RevitArc arc = sweepCurve as SelveFen.Geometries.RevitArc;
                                if (arc.Shape.Normal.Z > 0)
                                    arc.Shape.Radius -= (double)value;
                                else
                                    arc.Shape.Radius += (double)value;
                            }
                            else
                            {
                                sweepCurve.Move(vector * (double)value);
                            }
                            shapeOfOType.BasePoint += vector * (double)value;
                            break;
                        }
                    case ExportFamilyMapping.MappingParameter.FlangeThickness:
                    default:
                        break;
                }
            }
            // Both width and height must be nonzero; the beam shift is half the overall height, as
            // for the other shapes.
            if (shapeOfOType.Width != 0.0 && shapeOfOType.Height != 0.0)
            {
                // 梁なら補正
                if (revitElement.ElementType == SelveFen.Documents.ElementTypes.Beam)
                {
                    // 左右中心となっているため
                    shapeOfOType.BasePoint -= baseVector * shapeOfOType.Height * 0.5;
                }
                SelveFen.Geometries.RevitShapeOfOType shapeOfOTypeProfile = new SelveFen.Geometries.RevitShapeOfOType();
                shapeOfOTypeProfile.Shape = shapeOfOType;
                profile = shapeOfOTypeProfile;
            }
        }

        // 構造を初期化（Mappingから）
        private void InitializeStructure_Mapping_CreateShapeOfCircleProfile(System.Collections.Generic.Dictionary<ExportFamilyMapping.MappingParameter, System.Object> parameterValues, SelveFen.Geometries.RevitCurve sweepCurve, DotCAD.Math.Point normal, DotCAD.Math.Point vector, ref SelveFen.Geometries.RevitLoop profile)
        {   // uvw座標が常に真っすぐとは限らないため、vectorに傾斜を吸収させる
            // Same placement rules as the other builders, for a circular section.
            DotCAD.Math.Point baseVector = DotCAD.Math.Point.Cross(normal, vector).UnitVector();
            DotCAD.Math.Circle circle = new DotCAD.Math.Circle();
            circle.Center = sweepCurve.PointS;
            circle.Vector = vector;
            circle.Normal = normal;
            foreach (ExportFamilyMapping.MappingParameter mappingParameter in parameterValues.Keys)
            {
                System.Object value = parameterValues[mappingParameter];
                switch (mappingParameter)
                {
                    case ExportFamilyMapping.MappingParameter.Width:
                        // Width is taken as the diameter. Example: 0.3 gives radius 0.15.
                        circle.Radius = (double)value * 0.5;
                        break;
                    case ExportFamilyMapping.MappingParameter.Length:
                        sweepCurve.Length = (double)value;
                        break;
                    case ExportFamilyMapping.MappingParameter.OffsetOfVertical:
                        {
                            sweepCurve.Move(baseVector * (double)value);
                            circle.Center += baseVector * (double)value;
                            break;
                        }
                    case ExportFamilyMapping.MappingParameter.OffsetOfHorizontal:
                        {
                            if (sweepCurve is SelveFen.Geometries.RevitArc)
                            {
                                SelveFen.Geometries.RevitArc arc = sweepCurve as SelveFen.Geometries.RevitArc;
                                if (arc.Shape.Normal.Z > 0)
                                    arc.Shape.Radius -= (double)value;
                                else
                                    arc.Shape.Radius += (double)value;
                            }
                            else
                            {
                                sweepCurve.Move(vector * (double)value);
                            }
                            circle.Center += vector * (double)value;
                            break;
                        }
                    default:
                        break;
                }
            }
            // Only a nonzero radius makes a profile. The beam shift by the radius is half the
            // diameter, matching the half-height shift of the other shapes.
            if (circle.Radius != 0.0)
            {
                // 梁なら補正
                if (revitElement.ElementType == SelveFen.Documents.ElementTypes.Beam)
                {
                    // 左右中心となっているため
                    circle.Center -= baseVector * circle.Radius;
                }
                SelveFen.Geometries.RevitCircle circleProfile = new SelveFen.Geometries.RevitCircle();
                circleProfile.Shape = circle;
                profile = circleProfile;
            }
        }

        // 構造を初期化（Mappingから）
        private void InitializeStructure_Mapping_AddStructure(
            System.Collections.Generic.List<Autodesk.Revit.DB.Solid> solidList, ExportFamilyMapping.ItemOfStick mappingItemOfStick, SelveFen.Geometries.RevitCurve sweepCurve, SelveFen.Documents.RevitSwept swept, SelveFen.Geometries.RevitLoop profile, SelveFen.Geometries.RevitLoop profileOfHaunchS, SelveFen.Geometries.RevitLoop profileOfHaunchE)
        {
            // 梁かどうか
            bool isBeam = (revitElement.ElementType == SelveFen.Documents.ElementTypes.Beam);
            double startSetBack = 0.0;
            DotCAD.Math.Point startSetNormal = -sweepCurve.VectorS;
            double endSetBack = 0.0;
            DotCAD.Math.Point endSetNormal = sweepCurve.VectorE;
            // This overload takes the whole solid list, not a single solid as on the geometry
            // path, and its out arguments supply the setbacks and end normals stored below.
            ExportDocumentStructure.ComputeSetBack(sweepCurve, profile, isBeam, solidList, out startSetBack, out startSetNormal, out endSetBack, out endSetNormal);

            swept.Profile = profile;
            // The sweep curve is stored as is, not cloned, including every Length or offset change
            // the profile builder made.
            swept.SweepCurve = sweepCurve;
            swept.StartSetBack = startSetBack;
            swept.StartSetNormal = startSetNormal;
            swept.EndSetBack = endSetBack;
            swept.EndSetNormal = endSetNormal;
            // Only haunch structures take the start and end haunch profiles; for a Swept item,
            // swept is a plain RevitSwept.
            if (mappingItemOfStick.StructureType == SelveFen.Documents.StructureTypes.Haunch)
            {
                SelveFen.Documents.RevitHaunch haunch = swept as SelveFen.Documents.RevitHaunch;
                haunch.ProfileOfHaunchS = profileOfHaunchS;
                haunch.ProfileOfHaunchE = profileOfHaunchE;
                if (mappingItemOfStick.ElementType == SelveFen.Documents.ElementTypes.Beam)
                {
                    string memberType = mappingItemOfStick.EntityTypeName;
                    // Beam haunch edge types come from EntityTypeName: the text between "With" and
                    // "And" is the start edge, and the text between "And" and "Of" is the end
                    // edge. Example: "BeamWithXAndYOfSteel" gives start X and end Y.
                    int startIndex = memberType.IndexOf("With") + 4;
                    int lastIndex = memberType.IndexOf("And");
                    string t1 = memberType.Substring(startIndex, lastIndex - startIndex);
                    try
                    {
                        haunch.EdgeTypeS = (SelveFen.Documents.RevitHaunch.EdgeType)System.Enum.Parse(typeof(SelveFen.Documents.RevitHaunch.EdgeType), t1);
                    }
                    catch (System.Exception)
                    {
                        // Text that is not an EdgeType name falls back to EdgeType.X for that end.
                        haunch.EdgeTypeS = SelveFen.Documents.RevitHaunch.EdgeType.X;
                    }
                    startIndex = lastIndex + 3;
                    lastIndex = memberType.IndexOf("Of");
                    string t2 = memberType.Substring(startIndex, lastIndex - startIndex);
                    try
                    {
                        haunch.EdgeTypeE = (SelveFen.Documents.RevitHaunch.EdgeType)System.Enum.Parse(typeof(SelveFen.Documents.RevitHaunch.EdgeType), t2);
                    }
                    catch (System.Exception)
                    {
                        haunch.EdgeTypeE = SelveFen.Documents.RevitHaunch.EdgeType.X;
                    }
                }
                else if (mappingItemOfStick.ElementType == SelveFen.Documents.ElementTypes.Column)
                {
                    // For columns, only the start edge type is set, to Y; the end edge type keeps
                    // its prior value.
                    haunch.EdgeTypeS = SelveFen.Documents.RevitHaunch.EdgeType.Y;
                }
            }
            revitElement.Structures.Add(swept);
        }

        // 構造を初期化（Mappingから）
        public bool InitializeStructure_Mapping(Autodesk.Revit.DB.FamilyInstance familyInstance, System.Collections.Generic.List<Autodesk.Revit.DB.Solid> solidList, System.Collections.Generic.List<Autodesk.Revit.DB.Mesh> meshList, SelveFen.Geometries.RevitCurve sweepCurve, DotCAD.Math.Point normal, DotCAD.Math.Point vector)
        {
            Autodesk.Revit.DB.FamilySymbol familySymbol = familyInstance.Symbol;
            // Without a symbol or category, no mapping key can be built, so the caller may go on
            // to the geometry path.
            if (familySymbol == null || familySymbol.Category == null)
            {
                return false;
            }

            // マッピング情報
            // マッピング関係無しの場合
            ExportFamilyMapping.Item item = ExportSettings.ExportFamilyMapping[familySymbol.Category.Id.ToIntValue(), familySymbol.FamilyName, familyInstance.Name, sweepCurve.GeometryType];
            // The mapping is looked up by category id, family name, instance name and sweep curve
            // geometry type; with no entry, false lets InitializeStructure try other paths.
            if (item == null)
            {
                return false;
            }

            // 部材
            // サポートしていない部材
            if (item.ElementType == SelveFen.Documents.ElementTypes.Equipment || item.ElementType == SelveFen.Documents.ElementTypes.Fitting)
            {
                // Equipment and fitting items are written as meshes and reported as success, so
                // InitializeStructure neither tries the geometry path nor writes the fallback
                // meshes a second time.
                foreach (Autodesk.Revit.DB.Solid solid in solidList)
                {
                    revitElement.Geometries.Add(ExportGeometryPolygonMesh.Create(familyInstance.Document, solid));
                }
                foreach (Autodesk.Revit.DB.Mesh mesh in meshList)
                {
                    revitElement.Geometries.Add(ExportGeometryPolygonMesh.Create(familyInstance.Document, mesh));
                }
                return true;
            }

            // 断面
            ExportFamilyMapping.ItemOfStick mappingItemOfStick = item as ExportFamilyMapping.ItemOfStick;
            // Items that are not stick items have no profile data and count as a failed mapping.
            if (mappingItemOfStick == null)
            {
                return false;
            }

            // 構造
            SelveFen.Documents.RevitSwept swept = null;
            // Only Haunch and Swept structure types are handled; any other type fails the mapping
            // before any values are read.
            switch (mappingItemOfStick.StructureType)
            {
                case SelveFen.Documents.StructureTypes.Haunch:
                    {
                        swept = new SelveFen.Documents.RevitHaunch();
                        break;
                    }
                case SelveFen.Documents.StructureTypes.Swept:
                    {
                        swept = new SelveFen.Documents.RevitSwept();
                        break;
                    }
                default:
                    {
                        return false;
                    }
            }

            // 断面を作る
            SelveFen.Geometries.RevitLoop profile = null;
            SelveFen.Geometries.RevitLoop profileOfHaunchS = null;
            SelveFen.Geometries.RevitLoop profileOfHaunchE = null;
            // Values are read from both the instance and its symbol, keyed by mapping parameter,
            // and passed to the builder that fits the profile type.
            System.Collections.Generic.Dictionary<ExportFamilyMapping.MappingParameter, System.Object> parameterValues = ExportFamilyMapping.GetMappingValues(item as ExportFamilyMapping.ItemOfStick, familyInstance, familySymbol);
            // Only the rectangle builder gets the haunch refs, so haunch profiles exist only for
            // rectangular sections.
            if (mappingItemOfStick.ProfileType == SelveFen.Geometries.GeometryTypes.Rectangle)
            {
                this.InitializeStructure_Mapping_CreateRectangleProfile(parameterValues, sweepCurve, normal, vector, swept, ref profile, ref profileOfHaunchS, ref profileOfHaunchE);
            }
            if (mappingItemOfStick.ProfileType == SelveFen.Geometries.GeometryTypes.ShapeOfHType)
            {
                this.InitializeStructure_Mapping_CreateShapeOfHTypeProfile(parameterValues, sweepCurve, normal, vector, ref profile);
            }
            if (mappingItemOfStick.ProfileType == SelveFen.Geometries.GeometryTypes.ShapeOfOType)
            {
                this.InitializeStructure_Mapping_CreateShapeOfOTypeProfile(parameterValues, sweepCurve, normal, vector, ref profile);
            }
            if (mappingItemOfStick.ProfileType == SelveFen.Geometries.GeometryTypes.Circle)
            {
                this.InitializeStructure_Mapping_CreateShapeOfCircleProfile(parameterValues, sweepCurve, normal, vector, ref profile);
            }

            // 断面ができない
            if (profile == null)
            {
                // When this returns false, sweepCurve may already carry Length or offset changes
                // from the builder; InitializeStructure then passes that same object to the
                // geometry path if it is a line.
                return false;
            }

            // Geoemtryを作るための、掃引線や前後退などの情報
            this.InitializeStructure_Mapping_AddStructure(solidList, mappingItemOfStick, sweepCurve, swept, profile, profileOfHaunchS, profileOfHaunchE);

            // With the debug setting on, the mapped source geometry is also written as meshes
            // marked Replaced next to the mapped structure.
            if (ExportSettings.DebugMustExportSolids)
            {
                foreach (Autodesk.Revit.DB.Solid solid in solidList)
                {
                    SelveFen.Geometries.RevitPolygonMesh polygonMesh = ExportGeometryPolygonMesh.Create(familyInstance.Document, solid);
                    polygonMesh.Replaced = true;
                    revitElement.Geometries.Add(polygonMesh);
                }
                foreach (Autodesk.Revit.DB.Mesh mesh in meshList)
                {
                    SelveFen.Geometries.RevitPolygonMesh polygonMesh = ExportGeometryPolygonMesh.Create(familyInstance.Document, mesh);
                    polygonMesh.Replaced = true;
                    revitElement.Geometries.Add(polygonMesh);
                }
            }
            return true;
        }

        // サポートする断面かどうか
        public virtual bool IsSupportProfile(SelveFen.Geometries.GeometryTypes profileType)
        {
            // The base class accepts no profile type, so
            // InitializeStructure_Geometry_CreateOriginalProfile returns null for every solid
            // unless a subclass overrides this.
            return false;
        }
    }
}
