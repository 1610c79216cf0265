using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Torratra.DataTypes
{
    /// <summary>
    /// An item of a tree that the views show: its children, in order, with change notification.
    /// </summary>
    /// <typeparam name="T">The type of the children</typeparam>
    public abstract class ItemBase<T> : IItem<T>
    {
        private int _id;
        private int _parentId;

        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<T> Children { get; set; } = new ObservableCollection<T>();

        /// <summary>
        /// Id and ParentId are read and written through method overloads, not properties, and raise
        /// no PropertyChanged.
        /// </summary>
        public int Id()
        {
            return _id;
        }

        public void Id(int id)
        {
            _id = id;
        }

        public int ParentId()
        {
            return _parentId;
        }

        public void ParentId(int id)
        {
            _parentId = id;
        }

        public int ChildCount()
        {
            return Children.Count;
        }

        public virtual void AddChild(T child)
        {
            Children.Add(child);
        }

        /// <summary>
        /// childId is a position in Children, not an Id; out of range throws
        /// ArgumentOutOfRangeException, and removing shifts later children down by one.
        /// </summary>
        public virtual void RemoveChild(int childId)
        {
            Children.RemoveAt(childId);
        }

        /// <summary>
        /// Same index rule as RemoveChild.
        /// </summary>
        public virtual T Child(int childId)
        {
            return Children[childId];
        }

        /// <summary>
        /// Notifies that a property changed; a null or empty name means all of them.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
