// Stand-in for FairyGUI's GList: rows made from the list's item view (reused through a pool) and filled by itemRenderer.
using System.Collections.Generic;

namespace FairyGUI
{
    public delegate void ListItemRenderer(int index, GObject item);

    public class GList : GComponent
    {
        public string defaultItem;              // the view rows are made from, e.g. "ui://Package1/invItem" or "invItem"
        public Controller selectionController;
        public ListItemRenderer itemRenderer;
        public int selectedIndex = -1;
        readonly Stack<GObject> pool = new Stack<GObject>();

        public int numItems
        {
            get => _children.Count;
            set
            {
                while (_children.Count > value) RemoveChildToPool(_children[_children.Count - 1]);
                while (_children.Count < value) AddItemFromPool();
                for (int i = 0; i < value; i++) itemRenderer?.Invoke(i, _children[i]);
            }
        }

        // Every row is made here, so a virtual list is a plain one.
        public void SetVirtual() { }

        public GObject AddItemFromPool()
        {
            var item = pool.Count > 0 ? pool.Pop() : UIPackage.CreateObjectFromURL(defaultItem);
            return AddChild(item);
        }

        public void RemoveChildToPool(GObject child)
        {
            RemoveChild(child);
            pool.Push(child);
        }

        internal void SelectItem(GObject item)
        {
            selectedIndex = _children.IndexOf(item);
            if (selectionController != null && selectedIndex < selectionController.pageCount)
                selectionController.selectedIndex = selectedIndex;
        }
    }
}
