using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// The robot's assembly history: the play order of its AniSlideEvents, the current position in
/// it, and the playback. Playback runs from the last index down to 0, so an event's step number
/// is eventCount - Index. An event's Index always equals its position in eventOrders; events kept
/// out of the order (copied or default ones) have a negative Index.
/// <para>
/// At currentIndex k the events with Index &gt; k are done and k and below are pending: a done
/// Move stands at its end pose and a pending one at its start pose, a done Visible shows its
/// object (VisibleAll: ShowAll) and a pending one hides it (HideAll). This is the state in which
/// event k is about to play. -1 is the robot as designed, every event done. Next and previous
/// (NextEvent, nextEvent, AddEvent "after") go by list position, not by play order.
/// </para>
/// </summary>
public class AniSlideShow : CachedComponentBase
{
	public List<AniSlideEvent> eventOrders = new List<AniSlideEvent>();

	public float _playSpeed = 1.0f;
	public bool _playDone = false;
	/// <summary>
	/// Set while paused after a step, so Visible steps draw the path of the Move that follows.
	/// </summary>
	public bool _isNext = false;
	/// <summary>
	/// Gets "OnPlayingEventChanged" with each event a Play starts or a stop during Play settles on,
	/// and "DonePlaying" when a Play reaches the end.
	/// </summary>
	public GameObject messageObject;

	private int _currentIndex = -1;
	private AniSlideEvent _running;
	private bool _runningReverse;

	/// <summary>
	/// True while Play runs the events one after another.
	/// </summary>
	public bool playing { get; private set; }

	public int eventCount
	{
		get { return eventOrders.Count; }
	}

	/// <summary>
	/// Setting it stops playback and leaves the robot as the play order has it at that step (see
	/// the class summary); an index out of range means -1.
	/// </summary>
	public int currentIndex
	{
		get { return _currentIndex; }
		set
		{
			Settle();
			_currentIndex = (value < 0 || value >= eventCount) ? -1 : value;
			ShowState();
		}
	}

	/// <summary>
	/// The same index, moved without touching the robot.
	/// </summary>
	public int currentIndexNC
	{
		get { return _currentIndex; }
		set { _currentIndex = value; }
	}

	public AniSlideEvent currentEvent
	{
		get { return GetEvent(_currentIndex); }
		set { _currentIndex = value == null ? -1 : eventOrders.IndexOf(value); }
	}

	/// <summary>
	/// The Move event at the current position or, failing that, the nearest one after it in the
	/// list, then before it; null when there is no current position or no Move.
	/// </summary>
	public AniSlideEvent currentMoveEvent
	{
		get
		{
			if (_currentIndex < 0)
				return null;
			int start = Mathf.Min(_currentIndex, eventCount - 1);
			for (int i = start; i < eventCount; i++)
				if (eventOrders[i] != null && eventOrders[i].type == AniSlideEvent.Type.Move)
					return eventOrders[i];
			for (int i = start - 1; i >= 0; i--)
				if (eventOrders[i] != null && eventOrders[i].type == AniSlideEvent.Type.Move)
					return eventOrders[i];
			return null;
		}
	}

	public AniSlideEvent nextEvent
	{
		get { return currentEvent == null ? null : GetEvent(_currentIndex + 1); }
	}

	public AniSlideEvent prevEvent
	{
		get { return currentEvent == null ? null : GetEvent(_currentIndex - 1); }
	}

	public AniSlideEvent GetEvent(int index)
	{
		if (index < 0 || index >= eventCount)
			return null;
		return eventOrders[index];
	}

	public AniSlideEvent NextEvent(AniSlideEvent e)
	{
		int index = eventOrders.IndexOf(e);
		return index < 0 ? null : GetEvent(index + 1);
	}

	public AniSlideEvent PrevEvent(AniSlideEvent e)
	{
		int index = eventOrders.IndexOf(e);
		return index < 0 ? null : GetEvent(index - 1);
	}

	#region Making and removing events

	/// <summary>
	/// A new event right after the current one in the list (it plays just before it); at -1 it
	/// goes to index 0 and plays last.
	/// </summary>
	public AniSlideEvent AddEvent(GameObject go, AniSlideEvent.Type type)
	{
		return MakeEvent(go, type, Mathf.Min(Mathf.Max(_currentIndex, -1) + 1, eventCount));
	}

	public AniSlideEvent AddEvent(GameObject go, AniSlideEvent.Type type, int index)
	{
		return MakeEvent(go, type, index);
	}

	/// <summary>
	/// A new event at the current position, before the current one in the list (it plays just
	/// after it, so it starts from the state the current one leaves); at -1 it goes to index 0.
	/// </summary>
	public AniSlideEvent InsertEvent(GameObject go, AniSlideEvent.Type type)
	{
		SetDone(currentEvent);
		return MakeEvent(go, type, Mathf.Min(Mathf.Max(_currentIndex, 0), eventCount));
	}

	/// <summary>
	/// Puts an existing event at index (moving it if it is already in the order).
	/// </summary>
	public void InsertEvent(int index, AniSlideEvent e)
	{
		if (e == null)
			return;
		AniSlideEvent current = currentEvent;
		eventOrders.Remove(e);
		eventOrders.Insert(Mathf.Clamp(index, 0, eventCount), e);
		if (current != null && current != e)
			_currentIndex = eventOrders.IndexOf(current);
		SetEventIndex();
	}

	/// <summary>
	/// Adds an event component to go, initialised from the current view and pose, and inserts it
	/// at index (List.Insert, so a later insert at the same index goes before it). A negative
	/// index is only stored on the event, which stays out of the order. Null when go is null or
	/// index is past the end of the order.
	/// </summary>
	public AniSlideEvent MakeEvent(GameObject go, AniSlideEvent.Type type, int index)
	{
		if (go == null || index > eventCount)
			return null;

		AniSlideEvent e = go.AddComponent<AniSlideEvent>();
		e.master = this;
		e.PlaySpeed = _playSpeed;
		e.Initialize(type);

		if (index < 0)
			e.Index = index;
		else
			InsertEvent(index, e);
		return e;
	}

	/// <summary>
	/// Appends loaded events in the array's order; empty slots are skipped.
	/// </summary>
	public void AddEvents(AniSlideEvent[] events)
	{
		if (events == null)
			return;
		foreach (AniSlideEvent e in events)
		{
			if (e != null && !eventOrders.Contains(e))
				eventOrders.Add(e);
		}
	}

	public void RemoveEvent()
	{
		RemoveEvent(currentEvent);
	}

	/// <summary>
	/// Takes the event out of the order, resets what it did (DestroyEvent) and destroys it at
	/// once. The current index stays on the same event, or, when that was the one removed, on the
	/// event that took its place.
	/// </summary>
	public void RemoveEvent(AniSlideEvent e)
	{
		if (e == null)
			return;
		if (e == _running)
			Settle();

		int index = eventOrders.IndexOf(e);
		if (index >= 0)
		{
			eventOrders.RemoveAt(index);
			if (index < _currentIndex)
				_currentIndex--;
			if (_currentIndex >= eventCount)
				_currentIndex = eventCount - 1;
		}
		e.DestroyEvent();
		DestroyImmediate(e);
		SetEventIndex();
	}

	/// <summary>
	/// Empties the order. The callers destroy the event components.
	/// </summary>
	public void RemoveEventAll()
	{
		Settle();
		eventOrders.Clear();
		_currentIndex = -1;
	}

	/// <summary>
	/// Removes and destroys every event below the current one in the event list, which shows
	/// index 0 first (the higher indexes). The current event stays current; with no current event
	/// nothing changes.
	/// </summary>
	public void RemoveBelowEvent()
	{
		Settle();
		int from = _currentIndex + 1;
		if (_currentIndex < 0 || from >= eventCount)
			return;

		List<AniSlideEvent> below = eventOrders.GetRange(from, eventCount - from);
		eventOrders.RemoveRange(from, below.Count);
		foreach (AniSlideEvent e in below)
		{
			if (e == null)
				continue;
			e.DestroyEvent();
			DestroyImmediate(e);
		}
		SetEventIndex();
	}

	/// <summary>
	/// Makes every event's Index its position in the order.
	/// </summary>
	public void SetEventIndex()
	{
		for (int i = 0; i < eventCount; i++)
		{
			if (eventOrders[i] != null)
				eventOrders[i].Index = i;
		}
	}

	/// <summary>
	/// After eventOrders was replaced: renumbers and shows the robot at the current position in
	/// the new order.
	/// </summary>
	public void SetShowIndex()
	{
		SetEventIndex();
		if (_currentIndex >= eventCount)
			_currentIndex = eventCount - 1;
		if (_currentIndex >= 0)
			currentIndex = _currentIndex;
	}

	/// <summary>
	/// Drops the events whose objects are gone or inactive (deleted or dissolved, which only
	/// deactivates) and renumbers the rest. The dropped events keep their Index, so an undo can
	/// put them back where they were.
	/// </summary>
	public void Refresh()
	{
		AniSlideEvent current = currentEvent;
		eventOrders.RemoveAll(e => e == null || !e.CachedGameObject.activeInHierarchy);
		_currentIndex = current != null && eventOrders.Contains(current) ? eventOrders.IndexOf(current) : Mathf.Min(_currentIndex, eventCount - 1);
		SetEventIndex();
	}

	#endregion

	#region Playback

	/// <summary>
	/// Plays from the current event (from the first step when at -1) down to index 0, one event
	/// after another. While playing it only takes the new _playSpeed.
	/// </summary>
	public void Play()
	{
		if (playing)
		{
			if (_running != null)
				_running.PlaySpeed = _playSpeed;
			return;
		}

		Settle();
		_isNext = false;
		if (eventCount == 0)
		{
			EndPlay();
			return;
		}
		if (_currentIndex < 0 || _currentIndex >= eventCount)
			currentIndex = eventCount - 1;

		playing = true;
		_playDone = false;
		PlayFrom(_currentIndex);
	}

	/// <summary>
	/// Stops playback: the running event jumps to its finished state (a backward step to its
	/// start). A stopped auto-played event counts as done, so the next one becomes current.
	/// </summary>
	public void Stop()
	{
		Settle();
	}

	/// <summary>
	/// Plays the current event once and moves to the next step, paused.
	/// </summary>
	public void NextSlide()
	{
		Settle();
		AniSlideEvent e = currentEvent;
		if (e == null)
			return;

		_currentIndex--;
		_isNext = true;
		PlayEvent(e, false, true);
	}

	/// <summary>
	/// Plays the last done event backwards once and makes it current again, paused.
	/// </summary>
	public void PrevSlide()
	{
		Settle();
		AniSlideEvent e = GetEvent(_currentIndex + 1);
		if (e == null)
			return;

		_currentIndex++;
		_isNext = true;
		PlayEvent(e, true, true);
	}

	/// <summary>
	/// The completion message of an event started by Play: the next event plays.
	/// </summary>
	private void DoneEventPlaying(AniSlideEvent e)
	{
		if (!playing || e != _running)
			return;

		_running = null;
		PlayFrom(eventOrders.IndexOf(e) - 1);
	}

	private void PlayFrom(int index)
	{
		while (index >= 0 && eventOrders[index] == null)
			index--;
		if (index < 0)
		{
			EndPlay();
			return;
		}

		_currentIndex = index;
		PlayEvent(eventOrders[index], false, false);
		if (messageObject != null)
			messageObject.SendMessage("OnPlayingEventChanged", eventOrders[index], SendMessageOptions.DontRequireReceiver);
	}

	private void PlayEvent(AniSlideEvent e, bool reverse, bool once)
	{
		_running = e;
		_runningReverse = reverse;
		e.PlaySpeed = _playSpeed;
		if (once)
			e.PlayOnce(reverse);
		else
			e.Play(reverse);
	}

	private void EndPlay()
	{
		playing = false;
		_currentIndex = -1;
		_playDone = true;
		if (messageObject != null)
			messageObject.SendMessage("DonePlaying", SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Ends the running event in the state its direction leads to (a step may still be
	/// animating, since PlayOnce sends no completion message). The camera stays where it is
	/// rather than jumping to the event's view, as a step may have ended long before.
	/// </summary>
	private void Settle()
	{
		bool wasPlaying = playing;
		AniSlideEvent e = _running;
		playing = false;
		_running = null;
		if (e == null)
			return;

		OrbitControl orbit = Orbit();
		Vector3 view = orbit != null ? orbit.CachedTransform.position : Vector3.zero;
		Vector3 lookAt = orbit != null ? orbit.lookAtPos : Vector3.zero;

		// Stop finishes forward; a reversed step is put back to its start here.
		e.Stop();
		if (_runningReverse)
			SetPending(e);
		else
			SetDone(e);
		if (orbit != null)
			orbit.Reset(view, lookAt);

		if (wasPlaying)
		{
			_currentIndex = Mathf.Max(eventOrders.IndexOf(e) - 1, -1);
			if (messageObject != null)
				messageObject.SendMessage("OnPlayingEventChanged", currentEvent, SendMessageOptions.DontRequireReceiver);
		}
	}

	private static OrbitControl Orbit()
	{
		Root3D root = Root3D.Instance;
		if (root == null || root.camera3D == null)
			return null;
		return root.camera3D.GetComponent<OrbitControl>();
	}

	#endregion

	#region Robot state

	/// <summary>
	/// Pending events first, from index 0 up, so the first to play sets the pose; then done
	/// events from the first step on, so the latest one done wins.
	/// </summary>
	private void ShowState()
	{
		for (int i = 0; i <= _currentIndex && i < eventCount; i++)
			SetPending(eventOrders[i]);
		for (int i = eventCount - 1; i > _currentIndex; i--)
			SetDone(eventOrders[i]);
	}

	private static void SetPending(AniSlideEvent e)
	{
		if (e == null)
			return;
		switch (e.type)
		{
			case AniSlideEvent.Type.Move: e.LoadStartMove(); break;
			case AniSlideEvent.Type.Visible: if (e.BaseObj != null) e.Hide(); break;
			case AniSlideEvent.Type.VisibleAll: e.HideAll(); break;
		}
	}

	private static void SetDone(AniSlideEvent e)
	{
		if (e == null)
			return;
		switch (e.type)
		{
			case AniSlideEvent.Type.Move: e.LoadEndMove(); break;
			case AniSlideEvent.Type.Visible: if (e.BaseObj != null) e.Show(); break;
			case AniSlideEvent.Type.VisibleAll: e.ShowAll(); break;
		}
	}

	#endregion
}
