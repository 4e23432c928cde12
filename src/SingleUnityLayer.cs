/*
 * Serializable single layer index; Mask gives its one-bit mask, so index 5 gives 32.
 */
using UnityEngine;

[System.Serializable]
public class SingleUnityLayer
{
    [SerializeField]
    private int m_LayerIndex;

    public SingleUnityLayer(int layerIndex)
    {
        m_LayerIndex = layerIndex;
   
    }
    public int LayerIndex { get { return m_LayerIndex; } }

    public void Set(int _layerIndex)
    {
        // Only 1 to 31 are stored; any other value keeps the old index.
        if (_layerIndex > 0 && _layerIndex < 32)
        {
            m_LayerIndex = _layerIndex;
        }
    }
    public int Mask
    {
        get { return 1 << m_LayerIndex; }
    }
}
