/*
 * Wraps VirtualParameter<bool> with a unique id built from a fresh GUID. Its settable Name hides
 * the base name and falls back to it while null.
 */
using DortaTor.Csa.Evaluation.Devices.Parameters;
using System;

namespace DortaTor.Csa.Evaluation.UI.Device.Models
{
    public class VisibilityGroupParameter : VirtualParameter<bool>
    {
        private string name;

        public VisibilityGroupParameter(string name) : base(name, "VisibilityGroupParameter" + Guid.NewGuid().ToString(), false)
        {
        }
        
        public new string Name
        {
            get => this.name ?? base.Name;
            set => this.name = value;
        }
    }
}
