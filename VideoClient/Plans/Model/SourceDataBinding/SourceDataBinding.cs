using System.Collections.ObjectModel;
using System.Linq;
using Plans.Infrastructure;
using Plans.Model.SourceDataBinding.Base;

namespace Plans.Model.SourceDataBinding
{
    /// <summary>A leaf of the source tree: a camera's input or output pin.</summary>
    public sealed class SourceDataBinding : SourceDataBindingBase
    {
        public SourceDataBinding(DominationObject source) : base(source)
        {
        }
    }

    /// <summary>A camera of the source tree with its pins.</summary>
    public sealed class CameraDataBinding : SourceDataBindingBase
    {
        public CameraDataBinding(DominationObject source) : base(source)
        {
            Children = new ObservableCollection<SourceDataBindingBase>(source.Children.Select(p => new SourceDataBinding(p)));
        }
    }

    /// <summary>A server of the source tree with its cameras.</summary>
    public sealed class ServerDataBinding : SourceDataBindingBase
    {
        public ServerDataBinding(DominationObject source) : base(source)
        {
            Children = new ObservableCollection<SourceDataBindingBase>(source.Children.Select(c => new CameraDataBinding(c)));
        }
    }
}
