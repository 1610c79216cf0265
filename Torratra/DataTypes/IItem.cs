/*
 * Describes an item with its own id and parent id that holds children of type T and reports
 * property changes.
 */
using System.ComponentModel;

namespace Torratra.DataTypes
{
    public interface IItem<T> : INotifyPropertyChanged
    {
        int Id();
        void Id(int id);
        int ParentId();
        void ParentId(int id);
        int ChildCount();
        void AddChild(T child);
        void RemoveChild(int childId);

        T Child(int childId);
    }
}
