/*
 * Abstract element type that adds one protected flag, mappingStructure, which starts false.
 */
using SelveFen.Documents;

namespace SelveFen.Elements
{
  public abstract class RevitStick : RevitElement
  {
    protected bool mappingStructure = false;

    public RevitStick()
    {
    }
  }
}
