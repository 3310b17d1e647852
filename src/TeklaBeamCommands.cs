/*
 * Defines AutoCAD commands that turn selected drawing entities into parts in a running Tekla
 * Structures model, plus one command that draws a fixed line in the drawing. Each Tekla command
 * opens a Model connection and stops unless GetConnectionStatus reports one. It then asks for a
 * selection inside a drawing transaction that is used only for reading, and builds a Beam,
 * ContourPlate or PolyBeam from each entity's geometry. Each part is sent with Insert, and
 * CommitChanges runs once for the batch. Part attributes come from prompts, fixed strings or the
 * entity's layer name split on spaces, and entities are chosen by exact runtime type name (Line,
 * Polyline or Arc).
 */
using System;
using System.Text;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Tekla.Structures.Model;
using Tekla.Structures.Geometry3d;
using Line = Autodesk.AutoCAD.DatabaseServices.Line;
using Plane = Autodesk.AutoCAD.Geometry.Plane;
using Polyline = Autodesk.AutoCAD.DatabaseServices.Polyline;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Arc = Autodesk.AutoCAD.DatabaseServices.Arc;
using Point = Tekla.Structures.Geometry3d.Point;


namespace renrovia
{
    /// <summary>
    /// Holds only static command handlers, which AutoCAD finds through their CommandMethod
    /// attributes. They share no state, so each command opens its own Tekla connection and its own
    /// transaction.
    /// </summary>
    public class TeklaBeamCommands
    {

        /// <summary>
        /// Draws one fixed line in model space of the active drawing: open the block table, open
        /// model space for write, append the entity, register it with the transaction, then commit.
        /// </summary>
        [CommandMethod("AddLine")]
        public static void AddLine()
        {
            

            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                
                // The block table is only read to look up the model space record id, so read
                // access is enough.
                BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;

                
                // Model space must be opened for write because AppendEntity changes it.
                BlockTableRecord btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                
                // Coordinates are WCS values in drawing units; the line runs from (5,5,0) to
                // (12,3,0), so its length is sqrt(7² + 2²) ≈ 7.28.
                Line ln = new Line(new Point3d(5, 5, 0), new Point3d(12, 3, 0));
                btr.AppendEntity(ln);
                // Registering the new line with the transaction lets it be kept on commit; this
                // must come after AppendEntity, which gives the line its database id.
                tr.AddNewlyCreatedDBObject(ln, true);

                
                // Without this Commit, disposing the transaction at the end of the using block
                // would abort it and the new line would be discarded.
                tr.Commit();
            }
        }







        /// <summary>
        /// Creates one Tekla beam per selected Line, all with the profile typed at the prompt and a
        /// fixed material; the line endpoints are passed over in WCS without any UCS conversion.
        /// </summary>
        [CommandMethod("tkl1")]
        public static void tkl1()
        {
            // Creating Model attaches to the running Tekla Structures instance; when
            // GetConnectionStatus returns false the command ends without prompting or any message.
            Model MyModel = new Model();

            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database adb = doc.Database;

            if (MyModel.GetConnectionStatus())
            {
                using (Transaction myt = adb.TransactionManager.StartTransaction())
                {
                    // The selection may contain any entity type; filtering happens per entity in
                    // the loop below.
                    PromptSelectionResult pr = doc.Editor.GetSelection();
                    if (pr.Status == PromptStatus.OK)
                    {
                        SelectionSet ss = pr.Value;
                        // The prompt asks for the profile and shows PL20*250 as the default; with
                        // AllowSpaces false a space ends the input like Enter.
                        PromptStringOptions str1 = new PromptStringOptions("\n请输入要导入tekla的梁截面<PL20*250>;");
                        str1.AllowSpaces = false;

                        PromptResult pstr1 = doc.Editor.GetString(str1);

                        // A cancelled prompt leaves mystr null, so no beam is made.
                        string mystr = pstr1.Status == PromptStatus.OK ? pstr1.StringResult : null;
                        // Pressing Enter with no text returns OK with an empty string, which is
                        // replaced by the default here: "" becomes "PL20*250", while "HN400*200"
                        // passes through unchanged.
                        if (mystr == "") mystr = "PL20*250";

                   
                        if (mystr != null)
                        {
                            foreach (SelectedObject so in ss)
                            {
                                if (so != null)
                                {
                                    // The entity is only read, so it is opened for read. The
                                    // transaction is disposed without Commit, so the drawing is
                                    // left unchanged.
                                    Entity e = myt.GetObject(so.ObjectId, OpenMode.ForRead) as Entity;
                                    if (e != null)
                                    {
                                        // Matching the exact runtime type name means only Line
                                        // objects qualify; polylines, arcs and any other entities
                                        // are skipped without a message.
                                        if (e.GetType().Name == "Line")
                                        {
                                            Line line = myt.GetObject(so.ObjectId, OpenMode.ForRead) as Line;
                                            // Each Line yields one Beam whose start and end take
                                            // the line's coordinates unchanged, copied field by
                                            // field into new Point objects.
                                            Beam myBeam1 = new Beam();
                                            myBeam1.StartPoint = new Point();
                                            myBeam1.EndPoint = new Point();
                                            myBeam1.Profile.ProfileString = mystr;
                                            myBeam1.StartPoint.X = line.StartPoint.X;
                                            myBeam1.StartPoint.Y = line.StartPoint.Y;
                                            myBeam1.StartPoint.Z = line.StartPoint.Z;
                                            myBeam1.EndPoint.X = line.EndPoint.X;
                                            myBeam1.EndPoint.Y = line.EndPoint.Y;
                                            myBeam1.EndPoint.Z = line.EndPoint.Z;

                                            // Every beam from this command gets this material
                                            // string, whatever profile was entered.
                                            myBeam1.Material.MaterialString = "Q345qD";

                                            // Each part is inserted on its own; the batch is
                                            // finished by the single CommitChanges call after the
                                            // loop.
                                            myBeam1.Insert();
                                        }
                                    }
                                }
                            }
                        }
                        // CommitChanges runs whenever the selection succeeded, even if the profile
                        // prompt was cancelled and nothing was inserted.
                        MyModel.CommitChanges();
                    }
                }
            }
        }


        /// <summary>
        /// Builds parts from selected Lines, Polylines and Arcs and reads every attribute from the
        /// entity's layer name. Points are converted into the current UCS before being sent to
        /// Tekla, so where the parts land depends on the UCS active at run time.
        /// </summary>
        [CommandMethod("tkl")]
        public static void tkl()
        {
            Model MyModel = new Model();

            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database adb = doc.Database;
            // The current UCS matrix maps UCS to WCS, and the plane built from its origin and X
            // and Y axes is used below to get the reverse mapping.
            Matrix3d ucs = doc.Editor.CurrentUserCoordinateSystem;
            Plane plane = new Plane(ucs.CoordinateSystem3d.Origin, ucs.CoordinateSystem3d.Xaxis, ucs.CoordinateSystem3d.Yaxis);
            // WorldToPlane maps WCS points into UCS coordinates. For example, with the UCS origin
            // at (1000,0,0) and unrotated axes, the WCS point (1500,200,0) becomes (500,200,0).
            Matrix3d curUCSMatrix = Matrix3d.WorldToPlane(plane);


            // Nothing is prompted unless Tekla is connected.
            if (MyModel.GetConnectionStatus())
            {
                using (Transaction myt = adb.TransactionManager.StartTransaction())
                {
                    // The message names the six layer-name fields in the same order in which the
                    // code below parses them.
                    doc.Editor.WriteMessage("\n图层格式为:截面 材质 等级 构件前缀 名称 抛光");


                    PromptSelectionResult pr = doc.Editor.GetSelection();
                    if (pr.Status == PromptStatus.OK)
                    {
                        SelectionSet ss = pr.Value;
                    
                       
                        
                       
                            // mystr is overwritten from each entity's layer before it is used, so
                            // no value carries over from one entity to the next.
                            string mystr= null;
                            if (mystr == null)
                            {
                                foreach (SelectedObject so in ss)
                                {
                                    if (so != null)
                                    {
                                        Entity e = myt.GetObject(so.ObjectId, OpenMode.ForRead) as Entity;
                                        if (e != null)
                                        {

                                            // Splitting on single spaces turns "H300x200x8x12
                                            // Q355B 2 B GL" into profile H300x200x8x12, material
                                            // Q355B, class 2, prefix B and name GL, with no
                                            // finish. A layer with no space gives one field; two
                                            // spaces in a row give an empty field, which stays ""
                                            // because only null values are defaulted below.
                                            string[] layer = e.Layer.Split(' ');
                                            mystr = layer[0];

                                            string myMat = null;
                                            string myCla = null;
                                            string myPX = null;
                                            string myName = null;
                                            string myFin = null;

                                            // Each later field is taken only if the split produced
                                            // enough parts, and missing ones stay null until the
                                            // defaults below. Fields after the sixth are ignored.
                                            if (!(layer.Length < 2))
                                            {
                                                myMat = layer[1];
                                            }

                                            if (!(layer.Length < 3))
                                            {
                                                myCla = layer[2];
                                            }

                                            if (!(layer.Length < 4))
                                            {
                                                myPX = layer[3];
                                            }

                                            if (!(layer.Length < 5))
                                            {
                                                myName = layer[4];
                                            }

                                            if (!(layer.Length < 6))
                                            {
                                                myFin = layer[5];
                                            }

                                            // Defaults fill only the fields absent from the layer
                                            // name. For example, a layer named "PL20" gets
                                            // material Q355B, class 999, prefix A, the fixed
                                            // default name and an empty finish.
                                            if (myMat == null) myMat = "Q355B";
                                            if (myCla == null) myCla = "999";
                                            if (myPX == null) myPX = "A";
                                            if (myName == null) myName = "未命名";
                                            if (myFin == null) myFin = "";

                                            // The exact type name decides the branch, so
                                            // Polyline2d, Polyline3d, circles and other curves
                                            // produce no part.
                                            if (e.GetType().Name == "Line")
                                            {
                                                Line line = myt.GetObject(so.ObjectId, OpenMode.ForRead) as Line;
                                                Beam myBeam1 = new Beam();



                                                // Both endpoints are moved into UCS coordinates with
                                                // the matrix built above before the Tekla points are
                                                // made from them.
                                                Autodesk.AutoCAD.Geometry.Point3d LinePointStart =
                                                    line.StartPoint.TransformBy(curUCSMatrix);
                                                Autodesk.AutoCAD.Geometry.Point3d LinePointEnd =
                                                    line.EndPoint.TransformBy(curUCSMatrix);


                                                myBeam1.StartPoint = new Point(LinePointStart.X, LinePointStart.Y, LinePointStart.Z);
                                                myBeam1.EndPoint = new Point(LinePointEnd.X, LinePointEnd.Y, LinePointEnd.Z);
                                              

                                                // Both cases of x become *, the separator used in
                                                // profile strings such as PL20*250 elsewhere in this
                                                // file; "H300x200x8x12" becomes "H300*200*8*12". Any
                                                // other x in the field is replaced as well.
                                                myBeam1.Profile.ProfileString = mystr.Replace("x", "*").Replace("X", "*");

                                                myBeam1.Material.MaterialString = myMat;
                                                // Class and assembly prefix take the third and
                                                // fourth layer fields, or "999" and "A" when those
                                                // fields are missing.
                                                myBeam1.Class = myCla;
                                                myBeam1.AssemblyNumber.Prefix = myPX;
                                                myBeam1.Name = myName;
                                                myBeam1.Finish = myFin;

                                                // Insert is called per entity, and CommitChanges
                                                // after the loop finishes the batch.
                                                myBeam1.Insert();
                                            }

                                            else if (e.GetType().Name == "Polyline")
                                            {
                                                // Only lightweight Polylines reach this branch. Only
                                                // the vertex positions are read, so bulges (arc
                                                // segments) are not carried over and become straight
                                                // edges.
                                                Polyline line = myt.GetObject(so.ObjectId, OpenMode.ForRead) as Polyline;
                                                // Fewer than three vertices cannot outline a plate,
                                                // so such polylines are skipped and the loop moves
                                                // on to the next entity.
                                                if (line.NumberOfVertices > 2)
                                                {
                                                    // The plate inserted below, myBeam2, gets the
                                                    // UCS-mapped vertices, like the Lines and Arcs in
                                                    // this command.
                                                    ContourPlate myBeam1 = new ContourPlate();
                                                    ContourPlate myBeam2 = new ContourPlate();
                                                    for (int i = 0; i < line.NumberOfVertices; i++)
                                                    {



                                                        // GetPoint3dAt returns the vertex in WCS, including
                                                        // the polyline's elevation.
                                                        Point3d Point1 = line.GetPoint3dAt(i); //得到第i个节点

                                                        ContourPoint myp1 = new ContourPoint(new Point(Point1.X, Point1.Y, Point1.Z), null);
                                                        myBeam1.AddContourPoint(myp1);

                                                        // For example, with the UCS origin at (0,0,500) and
                                                        // unchanged axes, a vertex at (100,100,500) becomes
                                                        // (100,100,0).
                                                        Point3d Point2 = Point1.TransformBy(curUCSMatrix);
                                                        ContourPoint myp2 = new ContourPoint(new Point(Point2.X, Point2.Y, Point2.Z), null);
                                                        myBeam2.AddContourPoint(myp2);

                                                    }
                                                    // The plate profile is the first layer field with x
                                                    // replaced, so "PL20" stays "PL20".
                                                    myBeam1.Profile.ProfileString = mystr.Replace("x", "*").Replace("X", "*");

                                                    myBeam1.Material.MaterialString = myMat;
                                                    myBeam1.Class = myCla;
                                                    myBeam1.AssemblyNumber.Prefix = myPX;
                                                    myBeam1.Name = myName;
                                                    myBeam1.Finish = myFin;

                                                    myBeam2.Profile.ProfileString = mystr.Replace("x", "*").Replace("X", "*");

                                                    myBeam2.Material.MaterialString = myMat;
                                                    myBeam2.Class = myCla;
                                                    myBeam2.AssemblyNumber.Prefix = myPX;
                                                    myBeam2.Name = myName;
                                                    myBeam2.Finish = myFin;

                                                    // Insert returns false when the model rejects the
                                                    // part, for example because of an unknown profile.
                                                    // The result is not acted on, and the loop continues.
                                                    myBeam2.Insert();
                                                }
                                                else
                                                {
                                                    continue;
                                                }

                                            }
                                            else if (e.GetType().Name == "Arc")
                                            {
                                                // Builds a curved PolyBeam through three points: the
                                                // arc's start, its midpoint along the curve and its
                                                // end.
                                                Arc arc = myt.GetObject(so.ObjectId, OpenMode.ForRead) as Arc;
                                                PolyBeam myPolyBeam1 = new PolyBeam();



                                                Autodesk.AutoCAD.Geometry.Point3d LinePointStart =
                                                    arc.StartPoint.TransformBy(curUCSMatrix);
                                                Autodesk.AutoCAD.Geometry.Point3d LinePointEnd =
                                                    arc.EndPoint.TransformBy(curUCSMatrix);
                                                // Walking half the arc length from the start gives a
                                                // point on the arc itself, not the midpoint of the
                                                // chord. For a half-circle of radius 100 centred at
                                                // the origin from (100,0) to (-100,0), this gives
                                                // (0,100).
                                                Autodesk.AutoCAD.Geometry.Point3d LinePointmid =
                                                    arc.GetPointAtDist(arc.Length / 2).TransformBy(curUCSMatrix);

                                                ContourPoint myp1 = new ContourPoint(new Point(LinePointStart.X, LinePointStart.Y, LinePointStart.Z), null);
                                                myPolyBeam1.AddContourPoint(myp1);
                                                // The CHAMFER_ARC_POINT type on the middle contour
                                                // point makes Tekla bend the beam through the three
                                                // points instead of making two straight segments.
                                                Chamfer myChamfer = new Chamfer(0, 0, Chamfer.ChamferTypeEnum.CHAMFER_ARC_POINT);
                                                ContourPoint myp2 = new ContourPoint(new Point(LinePointmid.X, LinePointmid.Y, LinePointmid.Z), myChamfer);
                                                myPolyBeam1.AddContourPoint(myp2);
                                                ContourPoint myp3 = new ContourPoint(new Point(LinePointEnd.X, LinePointEnd.Y, LinePointEnd.Z), null);
                                                myPolyBeam1.AddContourPoint(myp3);




                                                // Arc parts get their profile, material and class
                                                // from the layer, but the prefix, name and finish
                                                // parsed above are not applied to them.
                                                myPolyBeam1.Profile.ProfileString = mystr.Replace("x", "*").Replace("X", "*");

                                                myPolyBeam1.Material.MaterialString = myMat;
                                                myPolyBeam1.Class = myCla;

                                                myPolyBeam1.Insert();
                                            }
                                        }
                                    }
                                }
                            }
                       

                        // One CommitChanges call covers every part inserted for this selection.
                        MyModel.CommitChanges();
                        
                    }




                }
            }

        }

        /// <summary>
        /// Does the same layer-driven conversion as tkl, but Line and Arc points and the inserted
        /// polyline plate keep the WCS coordinates stored in the drawing. The current UCS therefore
        /// does not change where the parts land.
        /// </summary>
        [CommandMethod("tklWCS")]
        public static void tklWCS()
        {
            Model MyModel = new Model();

            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database adb = doc.Database;
            Matrix3d ucs = doc.Editor.CurrentUserCoordinateSystem;
            Plane plane = new Plane(ucs.CoordinateSystem3d.Origin, ucs.CoordinateSystem3d.Xaxis, ucs.CoordinateSystem3d.Yaxis);
            Matrix3d curUCSMatrix = Matrix3d.WorldToPlane(plane);



            if (MyModel.GetConnectionStatus())
            {
                using (Transaction myt = adb.TransactionManager.StartTransaction())
                {
                    PromptSelectionResult pr = doc.Editor.GetSelection();
                    if (pr.Status == PromptStatus.OK)
                    {
                        SelectionSet ss = pr.Value;
                       
                   



                        string mystr = null;
                        if (mystr == null)
                        {
                            foreach (SelectedObject so in ss)
                            {
                                if (so != null)
                                {
                                    Entity e = myt.GetObject(so.ObjectId, OpenMode.ForRead) as Entity;
                                    if (e != null)
                                    {

                                        // The layer fields are parsed exactly as in tkl. For
                                        // example, "PL20 Q345B 3" sets profile PL20, material
                                        // Q345B and class 3, and defaults the prefix, name and
                                        // finish.
                                        string[] layer = e.Layer.Split(' ');
                                        mystr = layer[0];

                                        string myMat = null;
                                        string myCla = null;
                                        string myPX = null;
                                        string myName = null;
                                        string myFin = null;

                                        if (!(layer.Length < 2))
                                        {
                                            myMat = layer[1];
                                        }

                                        if (!(layer.Length < 3))
                                        {
                                            myCla = layer[2];
                                        }

                                        if (!(layer.Length < 4))
                                        {
                                            myPX = layer[3];
                                        }

                                        if (!(layer.Length < 5))
                                        {
                                            myName = layer[4];
                                        }

                                        if (!(layer.Length < 6))
                                        {
                                            myFin = layer[5];
                                        }

                                        if (myMat == null) myMat = "Q355B";
                                        if (myCla == null) myCla = "999";
                                        if (myPX == null) myPX = "A";
                                        if (myName == null) myName = "未命名";
                                        if (myFin == null) myFin = "";

                                        // Line endpoints go to the Beam unchanged, so a line from
                                        // (0,0,0) to (6000,0,0) gives a beam along the model's X
                                        // axis whatever the UCS is.
                                        if (e.GetType().Name == "Line")
                                        {
                                            Line line = myt.GetObject(so.ObjectId, OpenMode.ForRead) as Line;
                                            Beam myBeam1 = new Beam();



                                            Autodesk.AutoCAD.Geometry.Point3d LinePointStart =
                                                line.StartPoint;
                                            Autodesk.AutoCAD.Geometry.Point3d LinePointEnd =
                                                line.EndPoint;


                                            myBeam1.StartPoint = new Point(LinePointStart.X, LinePointStart.Y, LinePointStart.Z);
                                            myBeam1.EndPoint = new Point(LinePointEnd.X, LinePointEnd.Y, LinePointEnd.Z);
                                           

                                            myBeam1.Profile.ProfileString = mystr.Replace("x", "*").Replace("X", "*");

                                            myBeam1.Material.MaterialString = myMat;
                                            myBeam1.Class = myCla;
                                            myBeam1.AssemblyNumber.Prefix = myPX;
                                            myBeam1.Name = myName;
                                            myBeam1.Finish = myFin;

                                            myBeam1.Insert();
                                        }

                                        else if (e.GetType().Name == "Polyline")
                                        {
                                            Polyline line = myt.GetObject(so.ObjectId, OpenMode.ForRead) as Polyline;
                                            // Polylines with fewer than three vertices are
                                            // skipped, as in tkl.
                                            if (line.NumberOfVertices > 2)
                                            {
                                                ContourPlate myBeam1 = new ContourPlate();
                                                ContourPlate myBeam2 = new ContourPlate();
                                                for (int i = 0; i < line.NumberOfVertices; i++)
                                                {

                                                    // Vertex positions are in WCS, and the plate
                                                    // inserted below uses them directly.
                                                    Point3d Point1 = line.GetPoint3dAt(i); //得到第i个节点

                                                    ContourPoint myp1 = new ContourPoint(new Point(Point1.X, Point1.Y, Point1.Z), null);
                                                    myBeam1.AddContourPoint(myp1);

                                                    Point3d Point2 = Point1.TransformBy(curUCSMatrix);
                                                    ContourPoint myp2 = new ContourPoint(new Point(Point2.X, Point2.Y, Point2.Z), null);
                                                    myBeam2.AddContourPoint(myp2);

                                                }
                                                myBeam1.Profile.ProfileString = mystr.Replace("x", "*").Replace("X", "*");

                                                myBeam1.Material.MaterialString = myMat;
                                                myBeam1.Class = myCla;
                                                myBeam1.AssemblyNumber.Prefix = myPX;
                                                myBeam1.Name = myName;
                                                myBeam1.Finish = myFin;
                                                // This plate, built from the unconverted WCS
                                                // vertices, is the one sent to the model in this
                                                // command.
                                                myBeam1.Insert();

                                                myBeam2.Profile.ProfileString = mystr.Replace("x", "*").Replace("X", "*");

                                                myBeam2.Material.MaterialString = myMat;
                                                myBeam2.Class = myCla;

                                            }
                                            else
                                            {
                                                continue;
                                            }

                                        }
                                        else if (e.GetType().Name == "Arc")
                                        {
                                            // Arcs are handled as in tkl, except that the three
                                            // points stay in WCS.
                                            Arc arc = myt.GetObject(so.ObjectId, OpenMode.ForRead) as Arc;
                                            PolyBeam myPolyBeam1 = new PolyBeam();



                                            Autodesk.AutoCAD.Geometry.Point3d LinePointStart =
                                                arc.StartPoint;
                                            Autodesk.AutoCAD.Geometry.Point3d LinePointEnd =
                                                arc.EndPoint;
                                            // Half the arc length from the start gives a point on
                                            // the curve between the two ends.
                                            Autodesk.AutoCAD.Geometry.Point3d LinePointmid =
                                                arc.GetPointAtDist(arc.Length / 2); 

                                            ContourPoint myp1 = new ContourPoint(new Point(LinePointStart.X, LinePointStart.Y, LinePointStart.Z), null);
                                            myPolyBeam1.AddContourPoint(myp1);
                                            Chamfer myChamfer = new Chamfer(0, 0, Chamfer.ChamferTypeEnum.CHAMFER_ARC_POINT);
                                            ContourPoint myp2 = new ContourPoint(new Point(LinePointmid.X, LinePointmid.Y, LinePointmid.Z), myChamfer);
                                            myPolyBeam1.AddContourPoint(myp2);
                                            ContourPoint myp3 = new ContourPoint(new Point(LinePointEnd.X, LinePointEnd.Y, LinePointEnd.Z), null);
                                            myPolyBeam1.AddContourPoint(myp3);




                                            myPolyBeam1.Profile.ProfileString = mystr.Replace("x", "*").Replace("X", "*");

                                            myPolyBeam1.Material.MaterialString = myMat;
                                            myPolyBeam1.Class = myCla;

                                            // Arc parts again get only profile, material and class
                                            // from the layer.
                                            myPolyBeam1.Insert();
                                        }
                                    }
                                }
                            }
                        }

                        // All parts inserted for this selection are committed in one call.
                        MyModel.CommitChanges();

                    }




                }
            }

        }



        /// <summary>
        /// Turns each selected Line into a vertical rectangular ContourPlate hanging from the line,
        /// with the height and thickness typed by the user and a fixed material.
        /// </summary>
        [CommandMethod("tkl2")]
        public static void tkl2()
        {
            Model MyModel = new Model();

            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database adb = doc.Database;

            if (MyModel.GetConnectionStatus())
            {
                using (Transaction myt = adb.TransactionManager.StartTransaction())
                {
                    PromptSelectionResult pr = doc.Editor.GetSelection();
                    if (pr.Status == PromptStatus.OK)
                    {
                        SelectionSet ss = pr.Value;

                        PromptIntegerOptions int1 = new PromptIntegerOptions("");
                        // A zero height is rejected because the lowered points would equal the
                        // line's ends and the plate would have no area; negative values are
                        // allowed so the plate can go upward.
                        int1.Message = "\n输入板高度(默认板向下，板向上请输入负数); ";
                        int1.AllowZero = false;
                        int1.AllowNegative = true;
                        PromptIntegerResult pheight = doc.Editor.GetInteger(int1);

                        PromptIntegerOptions int2 = new PromptIntegerOptions("");
                        int2.Message = "\n输入板厚(整数);";
                        int2.AllowZero = false;
                        int2.AllowNegative = false;
                        // Both prompts are shown before either result is checked, so cancelling
                        // the height still asks for the thickness.
                        PromptIntegerResult pthickness = doc.Editor.GetInteger(int2);

                        // Plates are made only when both values were entered.
                        if (pheight.Status == PromptStatus.OK && pthickness.Status == PromptStatus.OK)
                        {

                            foreach (SelectedObject so in ss)
                            {
                                if (so != null)
                                {
                                    Entity e = myt.GetObject(so.ObjectId, OpenMode.ForRead) as Entity;
                                    if (e != null)
                                    {
                                        // Only Line objects are used; everything else in the
                                        // selection is ignored.
                                        if (e.GetType().Name == "Line")
                                        {
                                            Line line = myt.GetObject(so.ObjectId, OpenMode.ForRead) as Line;
                                            ContourPlate myBeam1 = new ContourPlate();

                                            ContourPoint myp1 = new ContourPoint(new Point(line.StartPoint.X, line.StartPoint.Y, line.StartPoint.Z), null);

                                            ContourPoint myp2 = new ContourPoint(new Point(line.EndPoint.X, line.EndPoint.Y, line.EndPoint.Z), null);
                                            // The height is subtracted from Z on both ends. For
                                            // example, a line at Z=0 with height 500 gives the
                                            // lower edge at Z=-500, while -500 puts that edge at
                                            // Z=500.
                                            ContourPoint myp3 = new ContourPoint(new Point(line.EndPoint.X, line.EndPoint.Y, line.EndPoint.Z - pheight.Value), null);
                                            ContourPoint myp4 = new ContourPoint(new Point(line.StartPoint.X, line.StartPoint.Y, line.StartPoint.Z - pheight.Value), null);

                                            // The contour runs start, end, lowered end, lowered
                                            // start, so the four points trace the rectangle's edge
                                            // in order without crossing.
                                            myBeam1.AddContourPoint(myp1);
                                            myBeam1.AddContourPoint(myp2);
                                            myBeam1.AddContourPoint(myp3);
                                            myBeam1.AddContourPoint(myp4);

                                            // The thickness becomes the plate profile; for
                                            // example, 16 gives "PL16".
                                            myBeam1.Profile.ProfileString = "PL" + pthickness.Value.ToString();


                                            myBeam1.Material.MaterialString = "Q345qD";

                                            myBeam1.Insert();


                                        }
                                    }
                                }
                            }
                        }
                        // CommitChanges runs even when a prompt was cancelled and no plate was
                        // inserted.
                        MyModel.CommitChanges();
                    }
                }
            }
        }

        /// <summary>
        /// Makes one ContourPlate per selected Polyline with three or more vertices. The vertices
        /// form the outline, the typed thickness sets the profile and the material is fixed.
        /// </summary>
        [CommandMethod("tkl3")]
        public static void tkl3()
        {
            Model MyModel = new Model();

            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database adb = doc.Database;

            if (MyModel.GetConnectionStatus())
            {
                using (Transaction myt = adb.TransactionManager.StartTransaction())
                {
                    PromptSelectionResult pr = doc.Editor.GetSelection();
                    if (pr.Status == PromptStatus.OK)
                    {
                        SelectionSet ss = pr.Value;

                        PromptIntegerOptions int2 = new PromptIntegerOptions("");
                        int2.Message = "\n输入板厚(整数);";
                        int2.AllowZero = false;
                        int2.AllowNegative = false;
                        PromptIntegerResult pthickness = doc.Editor.GetInteger(int2);

                        // A cancelled thickness prompt skips all plate creation, but CommitChanges
                        // below still runs.
                        if (pthickness.Status == PromptStatus.OK)
                        {

                            foreach (SelectedObject so in ss)
                            {
                                if (so != null)
                                {
                                    Entity e = myt.GetObject(so.ObjectId, OpenMode.ForRead) as Entity;
                                    if (e != null)
                                    {
                                        if (e.GetType().Name == "Polyline")
                                        {
                                            Polyline line = myt.GetObject(so.ObjectId, OpenMode.ForRead) as Polyline;
                                            // Polylines with only two vertices are skipped because
                                            // they cannot enclose an area.
                                            if (line.NumberOfVertices > 2)
                                            {

                                                ContourPlate myBeam1 = new ContourPlate();

                                                // Vertices are added in polyline order, which sets
                                                // the outline order; bulges are not read, so arc
                                                // segments become straight edges.
                                                for (int i = 0; i < line.NumberOfVertices; i++)
                                                {
                                                    

                                                    // Points are taken in WCS with no UCS conversion.
                                                    Point3d Point1 = line.GetPoint3dAt(i); //得到第i个节点

                                                    ContourPoint myp1 = new ContourPoint(new Point(Point1.X, Point1.Y, Point1.Z), null);
                                                    myBeam1.AddContourPoint(myp1);


                                                }

                                                // For example, a thickness of 12 gives "PL12".
                                                myBeam1.Profile.ProfileString = "PL" + pthickness.Value.ToString();


                                                myBeam1.Material.MaterialString = "Q345qD";

                                                myBeam1.Insert();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        MyModel.CommitChanges();
                    }
                }
            }
        }



        /// <summary>
        /// Builds a curved PolyBeam from each selected Polyline by treating every odd-indexed
        /// vertex as a point on an arc between its even-indexed neighbours. Profile, material and
        /// class come from the layer name.
        /// </summary>
        [CommandMethod("tklarc")]
        public static void tklarc()
        {
            Model MyModel = new Model();

            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database adb = doc.Database;


            if (MyModel.GetConnectionStatus())
            {
                using (Transaction myt = adb.TransactionManager.StartTransaction())
                {
                    PromptSelectionResult pr = doc.Editor.GetSelection();
                    if (pr.Status == PromptStatus.OK)
                    {
                        SelectionSet ss = pr.Value;

                       
                        string mystr = null;
                        if (mystr == null)
                        {
                            foreach (SelectedObject so in ss)
                            {
                                if (so != null)
                                {
                                    Entity e = myt.GetObject(so.ObjectId, OpenMode.ForRead) as Entity;
                                    if (e != null)
                                    {

                                        // Only the first three layer fields are read here. For
                                        // example, "CHS219x8 Q355B 4" gives profile CHS219*8 after
                                        // the x replacement, material Q355B and class 4.
                                        string[] layer = e.Layer.Split(' ');
                                        mystr = layer[0];

                                        string myMat = null;
                                        string myCla = null;

                                        if (!(layer.Length < 2))
                                        {
                                            myMat = layer[1];
                                        }

                                        if (!(layer.Length < 3))
                                        {
                                            myCla = layer[2];
                                        }

                                        // The default material here is Q345B, not the Q355B used
                                        // by tkl and tklWCS.
                                        if (myMat == null) myMat = "Q345B";
                                        if (myCla == null) myCla = "999";

                        

                                        if (e.GetType().Name == "Polyline")
                                        {
                                            Polyline line = myt.GetObject(so.ObjectId, OpenMode.ForRead) as Polyline;
                                            if (line.NumberOfVertices > 2)
                                            {
                                                PolyBeam myPolyBeam1 = new PolyBeam();
                                                // One Chamfer instance is shared by every arc point
                                                // of the beam.
                                                Chamfer myChamfer = new Chamfer(0, 0, Chamfer.ChamferTypeEnum.CHAMFER_ARC_POINT);
                                                for (int i = 0; i < line.NumberOfVertices; i++)
                                                {
                                                    

                                                    // Only vertex positions, in WCS, are read; bulges
                                                    // are ignored, so the arcs come only from the
                                                    // alternating pattern below.
                                                    Point3d Point1 = line.GetPoint3dAt(i); //得到第i个节点

                                                    // This empty ContourPoint is always replaced, since
                                                    // i % 2 is either 0 or 1 for the non-negative
                                                    // indexes here.
                                                    ContourPoint myp1 = new ContourPoint();
                                                    // Vertex 0 is a plain corner, vertex 1 an arc point,
                                                    // vertex 2 a corner, and so on; for example, five
                                                    // vertices give two arcs, 0-1-2 and 2-3-4.
                                                    if (i % 2 == 0)
                                                    {
                                                        myp1 = new ContourPoint(new Point(Point1.X, Point1.Y, Point1.Z), null);
                                                    }
                                                    else if (i%2==1)
                                                    {
                                                        myp1 = new ContourPoint(new Point(Point1.X, Point1.Y, Point1.Z), myChamfer);
                                                    }
                                                    myPolyBeam1.AddContourPoint(myp1);

                                                }



                                                // The profile is the first layer field with x
                                                // replaced by *, as in tkl.
                                                myPolyBeam1.Profile.ProfileString = mystr.Replace("x", "*").Replace("X", "*");

                                                myPolyBeam1.Material.MaterialString = myMat;
                                                myPolyBeam1.Class = myCla;

                                                // Parts are inserted one at a time, and
                                                // CommitChanges after the loop finishes the batch.
                                                myPolyBeam1.Insert();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Runs once for the whole selection, whether or not any part was inserted.
                        MyModel.CommitChanges();
                    }
                }
            }
        }


    }


}
