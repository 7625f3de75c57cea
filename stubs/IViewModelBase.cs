// Stand-in for QuameFen.MVVM, the maker's MVVM library, of which the view models use only this interface.
using System.ComponentModel;

namespace QuameFen.MVVM
{
    /// <summary>
    /// A view model that reports its property changes.
    /// </summary>
    public interface IViewModelBase : INotifyPropertyChanged
    {
    }
}
