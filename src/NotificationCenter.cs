/*
 * Lazily created singleton that maps event names to lists of callbacks. Post calls each callback
 * registered under a name, in registration order, passing that name and the data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Notification center.
/// </summary>
public class NotificationCenter{
	public delegate void Observer(string eventName,object data);
	private static NotificationCenter instance;

	private Dictionary<string,List<Observer>> dicts = new Dictionary<string,List<Observer>>();
	
	public static NotificationCenter Instance{
		get{
			if (instance == null) {
				instance = new NotificationCenter ();
			}
			return NotificationCenter.instance;
		}
	}

	public Observer AddObserver(string name,Observer observer){
		List<Observer> observers = null;
		if (dicts.ContainsKey (name)) {
			observers = dicts [name];
		}
		if (observers == null) {
			observers = new List<Observer> ();
			dicts [name] = observers;
		}
		// A callback already registered under this name is not added twice, but the same callback
		// may be registered under several names.
		if (!observers.Contains (observer)) {
			observers.Add (observer);
		}
		return observer;
	}

	/// <summary>
	/// Removes the callback from every event name but keeps each name's list, even when the list
	/// becomes empty.
	/// </summary>
	public Observer RemoveObserver(Observer observer){
		foreach(string key in dicts.Keys){
			List<Observer> observers = dicts [key];
			if (observers.Contains (observer)) {
				observers.Remove (observer);
			}
		}
		return observer;
	}

	public void RemoveObserver(string eventName){
		dicts.Remove(eventName);
	}

	public void Post(string name,object data){
		if (dicts.ContainsKey (name)) {
			List<Observer> observers = dicts [name];
			if (observers != null) {
				foreach (Observer observer in observers) {
					observer (name,data);
				}
			}
		}
	}
}
