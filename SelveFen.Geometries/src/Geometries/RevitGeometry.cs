using System;
using System.Collections.Generic;
using System.IO;
using DotCAD.Math;

namespace SelveFen.Geometries
{
    /// <summary>
    /// Base for serialisable geometry in millimetres; subclasses are created by name from
    /// GeometryTypes.
    /// </summary>
    public abstract class RevitGeometry
    {
        /// <summary>
        /// Converts Revit internal feet to millimetres: 1 ft = 304.8 mm.
        /// </summary>
        public const double ToMillimeterScale = 304.8;
        /// <summary>
        /// Reciprocal of ToMillimeterScale (1 / 304.8), so 304.8 * ToInchScale = 1.
        /// </summary>
        public const double ToInchScale = 0.0032808398950131233;

        /// <summary>
        /// Visibility by view and detail level; null until SetVisibility is called, which callers
        /// read as "shown everywhere".
        /// </summary>
        private RevitGeometryVisibility visibility;

        public abstract GeometryTypes GeometryType { get; }
        public abstract uint MaterialColor { get; }

        /// <summary>
        /// Base data of every geometry: from version 1024 a flag for a stored visibility, then the
        /// visibility itself. The type byte is not read here; the caller reads it to choose the
        /// class through CreateGeometry.
        /// </summary>
        public virtual void Read(BinaryReader reader, uint version)
        {
            if (FileFormat.Version_4 <= version && reader.ReadBoolean())
            {
                visibility = new RevitGeometryVisibility();
                visibility.Read(reader, version);
            }
        }

        /// <summary>
        /// Field order must match Read. Subclasses write their type byte before calling this.
        /// </summary>
        public virtual void Write(BinaryWriter writer, uint version)
        {
            if (FileFormat.Version_4 <= version)
            {
                writer.Write(visibility != null);
                if (visibility != null)
                {
                    visibility.Write(writer, version);
                }
            }
        }
        public abstract void Move(Point vector);
        public abstract void Rotate(Matrix matrix);

        /// <summary>
        /// Only checks that the runtime types match. Overrides call this first so that their cast
        /// to their own type cannot fail.
        /// </summary>
        public virtual bool IsNearGeometry(RevitGeometry geometry, bool isCheckPosition)
        {
            return geometry != null && this.GetType() == geometry.GetType();
        }

        /// <summary>
        /// Copies the base data; the visibility is copied, not shared.
        /// </summary>
        public virtual void Copy(RevitGeometry source)
        {
            visibility = null;
            if (source.visibility != null)
            {
                SetVisibility(source.visibility);
            }
        }

        public abstract RevitGeometry Clone();

        /// <summary>
        /// Whether a file of the given version can hold this class; RevitGeometries.Write leaves
        /// out the geometries it cannot.
        /// </summary>
        public virtual bool IsSupportedClass(uint version)
        {
            return true;
        }

        public RevitGeometryVisibility GetVisibility()
        {
            return visibility;
        }

        /// <summary>
        /// Keeps a copy, so one visibility object can be set on many geometries.
        /// </summary>
        public void SetVisibility(RevitGeometryVisibility visibility)
        {
            this.visibility = new RevitGeometryVisibility();
            this.visibility.Copy(visibility);
        }

        /// <summary>
        /// The byte is cast without a range check; an unknown value yields a class name that cannot
        /// be created, giving null.
        /// </summary>
        public static RevitGeometry CreateGeometry(byte geometryType)
        {
            return CreateGeometry((GeometryTypes)geometryType);
        }

        public static RevitGeometry CreateGeometry(GeometryTypes geometryType)
        {
            if (geometryType == GeometryTypes.None)
            {
                return null;
            }

            // The assembly and namespace are both "SelveFen.Geometries"; e.g. Line resolves to
            // "SelveFen.Geometries.RevitLine" in this assembly.
            String assemblyName = typeof(RevitGeometry).Namespace;
            String className = assemblyName + ".Revit" + geometryType.ToString();

            RevitGeometry geometry;
            try
            {
                // The subclass needs a public parameterless constructor; any creation failure
                // returns null instead of throwing.
                geometry = typeof(RevitGeometry).Assembly.CreateInstance(className) as RevitGeometry;
            }
            catch (Exception)
            {
                geometry = null;
            }

            return geometry;
        }

    }

    /// <summary>
    /// Ordered geometry list; nulls are never stored and out-of-range indexes read as null.
    /// </summary>
    public class RevitGeometries : System.Collections.IEnumerable
    {
        private List<RevitGeometry> geometries;

        public RevitGeometries()
        {
            geometries = new List<RevitGeometry>();
        }

        public int Count
        {
            get { return geometries.Count; }
        }

        public RevitGeometry this[int index]
        {
            get
            {
                if (index >= 0 && index < geometries.Count)
                {
                    return geometries[index];
                }
                return null;
            }
        }

        public virtual System.Collections.IEnumerator GetEnumerator()
        {
            return geometries.GetEnumerator();
        }

        public void Add(RevitGeometry geometry)
        {
            if (geometry != null)
            {
                geometries.Add(geometry);
            }
        }

        public void Clear()
        {
            geometries.Clear();
        }

        public void Move(Point vector)
        {
            foreach(var geometry in geometries)
            {
                geometry.Move(vector);
            }
        }

        public void Rotate(Matrix matrix)
        {
            foreach (var geometry in geometries)
            {
                geometry.Rotate(matrix);
            }
        }

        /// <summary>
        /// Comparison is pairwise in order; the count must match first.
        /// </summary>
        public bool IsNearGeometry(RevitGeometries revitGeometries, bool isCheckPosition)
        {
            if (geometries.Count != revitGeometries.geometries.Count)
            {
                return false;
            }

            for (int i = 0; i < geometries.Count; ++i)
            {
                if (!geometries[i].IsNearGeometry(revitGeometries.geometries[i], isCheckPosition))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The first non-zero colour of the geometries, or 0.
        /// </summary>
        public uint MaterialColor
        {
            get { return GetFirstMaterialColor(); }
        }

        public uint GetFirstMaterialColor()
        {
            foreach (var geometry in geometries)
            {
                {
                    uint color = geometry.MaterialColor;
                    if (color != 0)
                    {
                        return color;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Each entry is a type byte then its body; the type must be creatable, because a null
        /// geometry cannot be read. Entries are appended to any already present.
        /// </summary>
        public void Read(BinaryReader reader, uint version)
        {
            Int32 geometryCnt = reader.ReadInt32();
            for (; 0 < geometryCnt; --geometryCnt)
            {
                Byte geometryType = reader.ReadByte();
                var geometry = RevitGeometry.CreateGeometry((GeometryTypes)geometryType);
                geometry.Read(reader, version);
                geometries.Add(geometry);
            }
        }

        /// <summary>
        /// Each geometry writes its own type byte first. Geometries that a file of this version
        /// cannot hold are left out.
        /// </summary>
        public void Write(BinaryWriter writer, uint version)
        {
            List<RevitGeometry> supported = geometries.FindAll(geometry => geometry.IsSupportedClass(version));
            writer.Write(supported.Count);
            foreach (var geometry in supported)
            {
                geometry.Write(writer, version);
            }
        }

    }
}
