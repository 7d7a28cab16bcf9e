/*
 * Extends a session element with a call that restores its data from an XML element.
 */
using System.Xml.Linq;
using DortaTor.Csa.Objects;

namespace DortaTor.Csa.Sessions {
    public interface ISessionElementRestorable : ISessionElement {
    
        void RestoreData(XElement element);
    }
}
