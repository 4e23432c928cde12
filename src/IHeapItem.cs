using System;

/// <summary>
/// An item that a Heap can hold: it keeps its own place in the heap and ranks itself against others.
/// </summary>
public interface IHeapItem<T> : IComparable<T> {

    int HeapIndex {
        get;
        set;
    }
}
