using UnityEngine;

namespace ETModel
{
    /// <summary>
    /// The list that RecyclingListViewItem rows belong to; nothing in the model calls a member of it.
    /// </summary>
    public class RecyclingListView : MonoBehaviour
    {
    }
}
