/*
 * A bare view that only stores a header, view id and data context; Open and Close do nothing.
 */
namespace DortaTor.Csa.UI.Rad.Management.Views
{
    using UI.Management;

    public class WorkView : IWorkView, ITabView, IDataContextAwareView
    {
        public string Header { get; set; }

        public string ViewId { get; set; }

        public object DataContext { get; set; }

        public void Open()
        {
        }

        public void Close()
        {
        }
    }
}
