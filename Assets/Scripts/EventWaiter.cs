/*
 * Delays named events: two methods queue EventCounters, and Update counts each down by frames or
 * by Time.deltaTime and fires it through EventManager.TriggerEvent when it runs out.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class EventCounter
{
	public EventCounterType m_Type;
	public int frameLeft;
	public float timeLeft;
	public string eventName;
}

public class EventWaiter : MonoBehaviour
{
	List<EventCounter> m_EventList = new List<EventCounter>();

	/// <summary>
	/// Staging list: requests made during Update, e.g. by a listener fired there, join m_EventList
	/// on the next Update.
	/// </summary>
	List<EventCounter> m_ToAddEventList = new List<EventCounter>();
	static EventWaiter m_sInstance;
	public static EventWaiter Instance
	{
		get
		{
			return m_sInstance;
		}
	}

	// Use this for initialization
	void Awake()
	{
		m_sInstance = this;
	}

	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Merging first means a counter from TriggerEventNextFrame goes from 1 to 0, and fires, on
		// the first Update after the call.
		for (int i = 0; i < m_ToAddEventList.Count; i++)
		{
			m_EventList.Add(m_ToAddEventList[i]);
		}
		m_ToAddEventList.Clear();
		int idx = 0;
		while (idx < m_EventList.Count)
		{
			bool remove = false;
			EventCounter counter = m_EventList[idx];
			if (counter.m_Type == EventCounterType.FRAME)
			{
				counter.frameLeft--;
				if (counter.frameLeft == 0)
				{
					EventManager.TriggerEvent(counter.eventName);
					// Removing without advancing idx keeps the next counter, now shifted into this
					// slot, from being skipped.
					m_EventList.RemoveAt(idx);
					remove = true;
				}
			}
			else
			{
				counter.timeLeft -= Time.deltaTime;
				// A delay of 0 or less fires on the first Update.
				if (counter.timeLeft <= 0)
				{
					EventManager.TriggerEvent(counter.eventName);
					m_EventList.RemoveAt(idx);
					remove = true;
				}
			}
			if (!remove)
			{
				idx++;
			}
		}
	}

	public void TriggerEventNextFrame(string eventName)
	{
		EventCounter counter = new EventCounter();
		counter.m_Type = EventCounterType.FRAME;
		counter.frameLeft = 1;
		counter.eventName = eventName;
		m_ToAddEventList.Add(counter);
	}

	public void TriggerEventAfterSeconds(string eventName, float time)
	{
		EventCounter counter = new EventCounter();
		counter.m_Type = EventCounterType.TIME;
		counter.timeLeft = time;
		counter.eventName = eventName;
		m_ToAddEventList.Add(counter);
	}
}
