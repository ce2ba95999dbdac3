using UnityEngine;

/// <summary>
/// The arena list of SelectEntryWindow: one SingleEntry cell per entry of the server's list.
/// </summary>
public class EntryView : MonoBehaviour
{
    [SerializeField]
    private SingleEntry[] entrys;

    public void Init(EntryCondom data)
    {
        // As on the home panel, the list must hold at least as many entries as there are cells.
        for (int i = 0; i < entrys.Length; i++)
        {
            entrys[i].Init(data.data[i]);
        }
    }
}
