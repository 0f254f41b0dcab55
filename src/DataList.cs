using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using DorvaDex.Data;
using UnityEngine.Serialization;

/// <summary>
/// A general-purpose component to instantiate and populate lists of many data elements.
/// </summary>
public class DataList : MonoBehaviour {
	[SerializeField]
	protected Transform root = null;

	[SerializeField]
	protected Transform template = null;

	[SerializeField]
	[Tooltip("When new elements are added, use these elements first (otherwise only created new ones)")]
	protected bool forwardDragElements = false;

	[SerializeField]
	[Tooltip("Element 0 will appear to the out of the bottom screen, it will start populating in upwards manner")]
	protected bool invertedDirection = false;

	/// <summary>
	/// Element order matches data index. Hidden elements are kept here for reuse rather than
	/// destroyed.
	/// </summary>
	List<IDataElement> elements = new List<IDataElement>();

	/// <summary>
	/// Slot where AppendElement writes next.
	/// </summary>
	private int currentIndex = 0;

	public ReadOnlyCollection<IDataElement> Elements {
		get { return elements.AsReadOnly(); }
	}

	public int Count {
		// Counts only active rows, not hidden pooled ones.
		get { return elements.FindAll(element => element.gameObject.activeSelf).Count; }
	}

	void Start() {
		// Hides the template so only its copies show as rows.
		template.gameObject.SetActive(false);

	}

	void Reset() {
		root = transform;
	}

	/// <summary>
	/// Destroys all list items.
	/// </summary>
	public void Clear() {
		foreach(var element in elements) {
			GameObject.Destroy(element.gameObject);
		}

		elements.Clear();

		this.currentIndex = 0;
	}

	/// <summary>
	/// Reuses elements by index, creates more when the data is longer, and hides the leftovers.
	/// Null or empty data hides every row.
	/// </summary>
	public virtual void Populate<T>(ReadOnlyCollection<T> data) where T : DataObject
	{
		int i = 0;

		this.currentIndex = 0;
		if (!AssetUtils.IsNullOrEmpty(data)) {
			currentIndex = data.Count;
			for (; i < data.Count; ++i) {
				this.SetOrAddElement(i, data[i]);
			}
		}

		// i continues from where the data loop stopped.
		for (; i < elements.Count; ++i)
			elements[i].gameObject.SetActive(false);
	}

	public virtual void Populate<T>(List<T> data) where T : DataObject
	{
		int i = 0;

		this.currentIndex = 0;
		if (!AssetUtils.IsNullOrEmpty(data)) {
			currentIndex = data.Count;
			for (; i < data.Count; ++i) {
				this.SetOrAddElement(i, data[i]);
			}
		}

		for (; i < elements.Count; ++i)
			elements[i].gameObject.SetActive(false);
	}

	public void PopulateOver<T>(List<T> data, float seconds) where T : DataObject {
		// Only one delayed populate runs at a time; a new call cancels the running one.
		if (_delayedPopCoroutine != null)
		{
			StopCoroutine(_delayedPopCoroutine);
			_delayedPopCoroutine = null;
		}

		if (AssetUtils.IsNullOrEmpty(data)) {
			this.Populate(data);

			return;
		}

		// Data is non-empty here, so this cannot divide by zero. For example, 10 items over 2
		// seconds gives 0.2 s each.
		var interval = seconds / data.Count;

		_delayedPopCoroutine = StartCoroutine(PopulateWithDelayCoroutine(data, interval));
	}

	/// <summary>
	/// Populate the list over a time period.
	/// </summary>
	/// <param name="data">Data.</param>
	/// <param name="seconds">Seconds.</param>
	/// <typeparam name="T">The 1st type parameter.</typeparam>
	public void PopulateOver<T>(ReadOnlyCollection<T> data, float seconds) where T : DataObject {
		if (_delayedPopCoroutine != null)
		{
			StopCoroutine(_delayedPopCoroutine);
			_delayedPopCoroutine = null;
		}

		if (AssetUtils.IsNullOrEmpty(data)) {
			this.Populate(data);
			return;
		}

		var interval = seconds / data.Count;

		_delayedPopCoroutine = StartCoroutine(PopulateWithDelayCoroutine(data, interval));
	}

	Coroutine _delayedPopCoroutine;

	/// <summary>
	/// Hides every row first, then shows one row per interval. currentIndex is set to the full
	/// count up front, so appends during the run land after all of the data.
	/// </summary>
	IEnumerator PopulateWithDelayCoroutine<T>(List<T> data, float seconds) where T : DataObject {
		var index = 0;

		this.currentIndex = data.Count;
	
		var lastTime = Time.realtimeSinceStartup;

		for (int i = 0; i < elements.Count; ++i)
			elements[i].gameObject.SetActive(false);

		while (index < (data?.Count ?? 0)) {
			SetOrAddElement(index, data[index]);
			lastTime = Time.realtimeSinceStartup;

			// Uses real time, so a zero timeScale does not stall it. A zero interval fills every
			// row in one frame.
			while (lastTime + seconds > Time.realtimeSinceStartup) {
				yield return null;
			}

			index++;
		}
	}

	IEnumerator PopulateWithDelayCoroutine<T>(ReadOnlyCollection<T> data, float seconds) where T : DataObject {
		var index = 0;

		this.currentIndex = data.Count;
		var lastTime = Time.realtimeSinceStartup;

		for (int i = 0; i < elements.Count; ++i)
			elements[i].gameObject.SetActive(false);

		while(index < (data?.Count ?? 0)) {
			SetOrAddElement(index, data[index]);
			lastTime = Time.realtimeSinceStartup;

			while (lastTime + seconds > Time.realtimeSinceStartup) {
				yield return null;
			}

			index++;
		}
	}

	/// <summary>
	/// Populate the list with a set time between each element.
	/// </summary>
	/// <param name="data">Data.</param>
	/// <param name="seconds">Seconds.</param>
	/// <typeparam name="T">The 1st type parameter.</typeparam>
	public void PopulateWithDelay<T>(List<T> data, float seconds) where T : DataObject {
		if (_delayedPopCoroutine != null)
		{
			StopCoroutine(_delayedPopCoroutine);
			_delayedPopCoroutine = null;
		}

		if (AssetUtils.IsNullOrEmpty(data)) {
			this.Populate(data);
			return;
		}

		_delayedPopCoroutine = StartCoroutine(PopulateWithDelayCoroutine(data, seconds));
	}

	/// <summary>
	/// Populate the list with a set time between each element.
	/// </summary>
	/// <param name="data">Data.</param>
	/// <param name="seconds">Seconds.</param>
	/// <typeparam name="T">The 1st type parameter.</typeparam>
	public void PopulateWithDelay<T>(ReadOnlyCollection<T> data, float seconds) where T : DataObject {
		if (_delayedPopCoroutine != null)
		{
			StopCoroutine(_delayedPopCoroutine);
			_delayedPopCoroutine = null;
		}

		if (AssetUtils.IsNullOrEmpty(data)) {
			this.Populate(data);
			return;
		}

		_delayedPopCoroutine = StartCoroutine(PopulateWithDelayCoroutine(data, seconds));
	}

	/// <summary>
	/// Cancel a delayed populate if one is currenty running.
	/// </summary>
	public void CancelDelayedPopulate() {
		if (_delayedPopCoroutine != null)
		{
			StopCoroutine(_delayedPopCoroutine);
			_delayedPopCoroutine = null;
		}
	}


	/// <summary>
	/// Appends a new element with the data at the end of the list. This does
	/// not clear the list and therefore will accumulate elements if called multiple
	/// times.
	/// </summary>
	/// <param name="data">Data.</param>
	public void AppendElement(DataObject data) {
		SetOrAddElement(currentIndex, data);
		currentIndex++;

	}

	public void Insert(int index, DataObject data)
	{
		if (index == 0 && elements.Count == 0) {
			AppendElement(data);

			return;
		}

		// An index at or past the end appends instead.
		if (index >= elements.Count) {
			AppendElement(data);
			return;
		}

		// Negative indices are ignored.
		if (index < 0) {
			return;
		}

		var elementTransform = CreateElementFromPrefab();
	
		// Overrides the first-sibling placement used by invertedDirection.
		elementTransform.SetSiblingIndex(index);

		var element = elementTransform.gameObject.GetComponent<IDataElement>();
		elements.Insert(index, element);

		currentIndex++;

		if(element != null) {
			element.gameObject.SetActive(true);
			element.Populate(data);
		}
	}

	/// <summary>
	/// Populates the element. If an element exists for this index it simply populates
	/// the existing one, otherwise it creates one, adds it to the list and populates it.
	/// </summary>
	/// <param name="index">Index.</param>
	/// <param name="data">Data.</param>
	public void SetOrAddElement(int index, DataObject data) {

		IDataElement element = null;

		// An index past the end always appends, so the element lands at elements.Count, not at
		// index.
		if (elements.Count > index) {
			element = elements[index];
		}
	
		else {
				var elementTransform = CreateElementFromPrefab();
				element = elementTransform.gameObject.GetComponent<IDataElement>();
				elements.Add(element);
		}

		if(element != null) {
			element.gameObject.SetActive(true);
			element.Populate(data);
		}
	}


	/// <summary>
	/// Removes the element at index, moving it to the end of list below other elements
	/// </summary>
	/// <param name="index"></param>
	public bool RemoveAt(int index)
	{
		if (index < 0 || index >= elements.Count){
			return false;
		}

		// The row moves to the end of both the list and the hierarchy, hidden, so a later
		// SetOrAddElement can reuse it.
		var element = elements[index];
		elements.RemoveAt(index);
	
		currentIndex--;
		element.gameObject.transform.SetSiblingIndex(elements.Count);
		element.gameObject.SetActive(false);
		elements.Add(element);

		return true;
	}



	protected Transform CreateElementFromPrefab() {
		Transform elementTransform = AssetUtils.CreateChild(this.root, template);
		elementTransform.gameObject.SetActive(true);

		// Each new row goes first in the hierarchy, so an inverted list grows upward.
		if (invertedDirection)
			elementTransform.SetAsFirstSibling();

		return elementTransform;
	}

	/// <summary>
	/// A null callback is ignored. Hidden pooled rows are skipped unless includeInactive is set.
	/// </summary>
	public void ForEachElement(Action<IDataElement> callback, bool includeInactive = false) {
		if(callback == null) {
			return;
		}

		foreach(var element in elements) {
			if(includeInactive || element.gameObject.activeSelf) {
				callback(element);
			}
		}
	}
}
