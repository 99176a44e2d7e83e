/*
 * Stores elements keyed by ID and serializes single elements with a one-byte type tag. Add
 * overwrites any element that has the same ID, the indexer returns null for an unknown ID, and
 * enumeration yields the stored elements in dictionary order. ReadElement and WriteElement work as
 * a pair: the tag one writes picks the subclass the other builds.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace SelveFen.Documents
{
    public class RevitElements : System.Collections.IEnumerable
    {
        Dictionary<int, RevitElement> elements;

        public int Count{
            get{
                int cnt = this.elements.Count;
                GC.KeepAlive( this );
                return cnt;
            }
        }

        public RevitElement this[int id]{
            get{
                RevitElement element = null;
                if( this.elements.TryGetValue( id, out element ) ){
                    GC.KeepAlive( this );
                    return element;
                }

                return null;
            }
        }

        public RevitElements()
        {
            this.elements = new Dictionary<int, RevitElement>();
        }

        public virtual System.Collections.IEnumerator GetEnumerator()
        {
            System.Collections.IEnumerator enumerator = elements.Values.GetEnumerator();
            GC.KeepAlive( this );
            return enumerator;
        }

        public void Add( RevitElement element )
        {
            this.elements[element.ID] = element;
            GC.KeepAlive( this );
        }

        /// <summary>
        /// Removing an ID that is not present does nothing.
        /// </summary>
        public void Remove( int id )
        {
            if( this.elements.ContainsKey( id ) ){
                this.elements.Remove( id );
            }
            GC.KeepAlive( this );
        }

        /// <summary>
        /// The leading byte is cast to ElementTypes and passed to RevitElement.CreateRevitElement,
        /// and the element it returns reads the rest.
        /// </summary>
        public static RevitElement ReadElement( BinaryReader reader, uint version )
        {
            RevitElement element;
            byte val = reader.ReadByte();
            element = RevitElement.CreateRevitElement( (ElementTypes)val );
            element.Read( reader, version );
            return element;
        }

        public static void WriteElement( RevitElement element, BinaryWriter writer, uint version )
        {
            writer.Write( (byte)(element.ElementType) );
            element.Write( writer, version );
        }
    }
}
