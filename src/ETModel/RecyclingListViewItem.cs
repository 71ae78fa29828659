using UnityEngine;
using UnityEngine.UI;
namespace ETModel
{
	/// <summary>
	/// Following the MVC principles, this is the only place where we should link the model- to the view data.
	/// Each prototype should have its own implementation derived from this class.
	/// </summary>
	[RequireComponent(typeof(RectTransform))]
	public class RecyclingListViewItem : MonoBehaviour
	{

		RecyclingListView parentList;

		public RecyclingListView ParentList { get { return parentList; } }

		int currentRow;

		public int CurrentRow { get { return currentRow; } }

		RectTransform rectTransform;

		/// <summary>
		/// Lazy lookup covers access before Awake has run, for example while the object is
		/// inactive.
		/// </summary>
		public RectTransform RectTransform { get { if (rectTransform == null) rectTransform = GetComponent<RectTransform>(); return rectTransform; } }

		void Awake()
		{
			this.rectTransform = GetComponent<RectTransform>();
		}


		/// <summary>
		/// Called when the list binds this item to a row. Overrides should call the base method so
		/// ParentList and CurrentRow stay current.
		/// </summary>
		public virtual void NotifyCurrentAssignment(RecyclingListView v, int row)
		{
			parentList = v;
			currentRow = row;
		}
	} 
}
