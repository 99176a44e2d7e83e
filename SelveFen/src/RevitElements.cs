/*
 * Keeps elements in a dictionary keyed by their ID and moves single elements to and from a binary
 * stream. Each stored element starts with a one-byte type tag, followed by the element's own data.
 * ReadElement and WriteElement mirror each other and must be called with the same version.
 */
using System.Collections.Generic;
using System.IO;

namespace SelveFen
{
  public class RevitElements : System.Collections.IEnumerable
  {
    private Dictionary<int, RevitElement> elements;
    
    
    public RevitElements()
    {
      elements = new Dictionary<int, RevitElement>();
    }
    
    
    public int Count
    {
      get
      {
        return elements.Count;
      }
    }
    
    
    public RevitElement this[int id]
    {
      get
      {
        RevitElement element = null;
        if (elements.TryGetValue(id, out element))
          return element;
        // An unknown ID gives null instead of throwing.
        return null;
      }
    }
    
    
    public virtual System.Collections.IEnumerator GetEnumerator()
    {
      return elements.Values.GetEnumerator();
    }
    
    
    public void Add(RevitElement element)
    {
      // A second element with the same ID replaces the first, so Count does not grow.
      elements[element.ID] = element;
    }
    
    
    public static RevitElement ReadElement(BinaryReader reader, uint version)
    {
      // The tag byte picks the concrete class before its fields are read.
      byte typeByte = reader.ReadByte();
      RevitElement element = RevitElement.CreateElement((ElementTypes)typeByte);
      element.Read(reader, version);
      return element;
    }

    
    public static void WriteElement(RevitElement element, BinaryWriter writer, uint version)
    {
      writer.Write((byte)element.ElementType);
      element.Write(writer, version);
    }
  }
}
