/*
 * Sets this object's Image sprite to the lstFaces entry at the given index, which must be within
 * the list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TigerMinesFace : MonoBehaviour
{
    public enum EM_Face
    {
        Normal,
        O,
        Dead,
        Win,
        yi,
    }
    [SerializeField] private List<Sprite> lstFaces;

    public void SetFace(int em_face)
    {
        GetComponent<Image>().sprite = lstFaces[em_face];
    }
}
