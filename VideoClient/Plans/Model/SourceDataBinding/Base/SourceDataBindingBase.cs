using System;
using System.Collections.ObjectModel;
using System.Linq;
using Plans.Infrastructure;

namespace Plans.Model.SourceDataBinding.Base
{
    /// <summary>A node of the editor's source tree: a server, camera, pin or plan, named by its plan address.</summary>
    public abstract class SourceDataBindingBase
    {
        protected SourceDataBindingBase(DominationObject source)
        {
            Name = source.Name;
            Uri = source.Location;
        }

        public string Name { get; }

        public Uri Uri { get; }

        public ObservableCollection<SourceDataBindingBase> Children { get; protected set; } = new ObservableCollection<SourceDataBindingBase>();

        public override string ToString()
        {
            return Name;
        }
    }
}
