/// <summary>
/// A binary heap whose first item is the one that ranks highest by CompareTo. Each item keeps its
/// index in the heap, so finding and moving it costs no search.
/// </summary>
public class Heap<T> where T : IHeapItem<T> {

    T[] items;
    int currentItemCount;

    public Heap(int maxHeapSize) {
        items = new T[maxHeapSize];
    }

    public int Count {
        get {
            return currentItemCount;
        }
    }

    public void Add(T item) {
        item.HeapIndex = currentItemCount;
        items[currentItemCount] = item;
        currentItemCount++;
        SortUp(item);
    }

    public T RemoveFirst() {
        T first = items[0];
        currentItemCount--;
        items[0] = items[currentItemCount];
        items[0].HeapIndex = 0;
        SortDown(items[0]);
        return first;
    }

    /// <summary>
    /// For an item whose cost fell: it can only rank higher, so it only moves up.
    /// </summary>
    public void UpdateItem(T item) {
        SortUp(item);
    }

    /// <summary>
    /// Items keep their HeapIndex from earlier heaps, so the slot must hold this very item now.
    /// </summary>
    public bool Contains(T item) {
        return item.HeapIndex < currentItemCount && Equals(items[item.HeapIndex], item);
    }

    void SortUp(T item) {
        while (item.HeapIndex > 0) {
            T parent = items[(item.HeapIndex - 1) / 2];
            if (item.CompareTo(parent) <= 0) {
                break;
            }
            Swap(item, parent);
        }
    }

    void SortDown(T item) {
        while (true) {
            int left = item.HeapIndex * 2 + 1;
            int right = left + 1;
            if (left >= currentItemCount) {
                return;
            }
            int higher = left;
            if (right < currentItemCount && items[right].CompareTo(items[left]) > 0) {
                higher = right;
            }
            if (item.CompareTo(items[higher]) >= 0) {
                return;
            }
            Swap(item, items[higher]);
        }
    }

    void Swap(T a, T b) {
        items[a.HeapIndex] = b;
        items[b.HeapIndex] = a;
        int index = a.HeapIndex;
        a.HeapIndex = b.HeapIndex;
        b.HeapIndex = index;
    }
}
