/*
 * Contract for objects that save their state to XML and restore it.
 */
using System.Xml;

namespace DortaTor.Vector.AdvancedVectorGenerator
{
	public interface VectorGeneratorUI
	{
		void SaveXML(XmlWriter xml);
		void LoadXML(XmlReader xml);
	}
}
