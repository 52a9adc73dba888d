using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace Analytics
{
	/// <summary>
	/// The analytics back end: holds the events the game declares with their parameters, gathers
	/// the values of the aggregated parameters, and sends each event with its values. No endpoint
	/// is configured, so each event sent is written to the log.
	/// </summary>
	public static class LAAnalytics
	{
		public static readonly Type TypeInt = typeof(int);
		public static readonly Type TypeString = typeof(string);

		private static string _appId;

		/// <summary>
		/// Each event's parameters, in the order a one-shot event passes their values.
		/// </summary>
		private static readonly Dictionary<string, List<KeyValuePair<AnalyticsParameter, Type>>> _events = new Dictionary<string, List<KeyValuePair<AnalyticsParameter, Type>>>();

		/// <summary>
		/// Gathered values, kept by parameter whatever event it belongs to.
		/// </summary>
		private static readonly Dictionary<AnalyticsParameter, object> _values = new Dictionary<AnalyticsParameter, object>();

		public static void Initialize(string appId, int eventsPerBatch, int maxQueuedEvents)
		{
			// With no endpoint, events go to the log one by one and are never batched or queued.
			_appId = appId;
			Debug.Log("LAAnalytics: initialized for " + appId);
		}

		/// <summary>
		/// Declares the event anew, with no parameters yet.
		/// </summary>
		public static void SetEvent(string eventName)
		{
			_events[eventName] = new List<KeyValuePair<AnalyticsParameter, Type>>();
		}

		public static void SetEventParameter(string eventName, AnalyticsParameter parameter, Type type)
		{
			List<KeyValuePair<AnalyticsParameter, Type>> parameters;
			if (!_events.TryGetValue(eventName, out parameters))
			{
				Debug.LogWarning("LAAnalytics: parameter " + parameter + " for the undeclared event " + eventName);
				return;
			}
			parameters.Add(new KeyValuePair<AnalyticsParameter, Type>(parameter, type));
		}

		/// <summary>
		/// Sends the event with the values given, one for each of its parameters in order.
		/// </summary>
		public static bool SendOneShotEvent(string eventName, params object[] values)
		{
			List<KeyValuePair<AnalyticsParameter, Type>> parameters;
			if (!CanSend(eventName, out parameters))
			{
				return false;
			}
			if (values.Length != parameters.Count)
			{
				Debug.LogWarning("LAAnalytics: " + eventName + " takes " + parameters.Count + " values, not " + values.Length);
				return false;
			}

			Send(eventName, parameters, values);
			return true;
		}

		public static void SendAggregatedEvent(AnalyticsEvent customEvent, bool clearData)
		{
			SendAggregatedEvent(customEvent.ToString(), clearData);
		}

		/// <summary>
		/// Sends the event with the values gathered for its parameters (0 or empty for one with
		/// none); clearData starts them over.
		/// </summary>
		public static void SendAggregatedEvent(string customEvent, bool clearData)
		{
			List<KeyValuePair<AnalyticsParameter, Type>> parameters;
			if (!CanSend(customEvent, out parameters))
			{
				return;
			}

			var values = new object[parameters.Count];
			for (int i = 0; i < parameters.Count; i++)
			{
				object value;
				if (!_values.TryGetValue(parameters[i].Key, out value))
				{
					value = parameters[i].Value == TypeInt ? (object)0 : string.Empty;
				}
				values[i] = value;
			}

			Send(customEvent, parameters, values);

			if (clearData)
			{
				for (int i = 0; i < parameters.Count; i++)
				{
					_values.Remove(parameters[i].Key);
				}
			}
		}

		public static void IncrementParameter(AnalyticsParameter parameter)
		{
			object value;
			int count = _values.TryGetValue(parameter, out value) ? Convert.ToInt32(value) : 0;
			_values[parameter] = count + 1;
		}

		public static void UpdateParameter(AnalyticsParameter parameter, object newValue)
		{
			_values[parameter] = newValue;
		}

		private static bool CanSend(string eventName, out List<KeyValuePair<AnalyticsParameter, Type>> parameters)
		{
			parameters = null;
			if (_appId == null)
			{
				Debug.LogWarning("LAAnalytics: " + eventName + " sent before Initialize");
				return false;
			}
			if (!_events.TryGetValue(eventName, out parameters))
			{
				Debug.LogWarning("LAAnalytics: " + eventName + " was not declared");
				return false;
			}
			return true;
		}

		private static void Send(string eventName, List<KeyValuePair<AnalyticsParameter, Type>> parameters, object[] values)
		{
			var message = new StringBuilder("LAAnalytics: sent " + eventName + " {");
			for (int i = 0; i < parameters.Count; i++)
			{
				if (i > 0)
				{
					message.Append(", ");
				}
				message.Append(parameters[i].Key).Append('=').Append(Convert.ToString(values[i], CultureInfo.InvariantCulture));
			}
			message.Append('}');
			Debug.Log(message.ToString());
		}
	}
}
