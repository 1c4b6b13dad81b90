using UnityEngine;

/// <summary>
/// A star placed in the editor; CreatorAction keeps its object.
/// </summary>
public class StarDrag : MonoBehaviour
{
}
