/*
 * Inspector buttons reorder and rename this object's child transforms as numbered pegs, counting
 * from pegStart.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class PegOrderHelper : MonoBehaviour
{
    public int pegStart = 1;

    [Button]
    private void ReversePegs()
    {
        for (int i = 0, l = transform.childCount; i < l; i++)
        {
            var c = transform.GetChild(i);
            // Moving each child i to the front reverses the order: A,B,C becomes C,B,A. Names
            // still follow the original positions, so C becomes Peg pegStart+2.
            c.SetAsFirstSibling();
            c.name = $"Peg {i + pegStart}";
        }
    }

    [Button]
    private void SetPegNames()
    {
        for (int i = 0, l = transform.childCount; i < l; i++)
        {
            var c = transform.GetChild(i);

            c.name = $"Peg {pegStart + i}";
        }
    }
}
