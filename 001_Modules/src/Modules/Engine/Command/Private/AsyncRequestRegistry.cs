/*
 * Keeps pending requests keyed by an int param behind one lock, so registration, lookup and
 * removal can come from different threads. Registering a key that already exists throws.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace JaldaLin
{
	public class AsyncRequestRegistry
	{
		private readonly Dictionary<int, AsyncRequest> _data;
		private readonly object _locker = new object();

		public AsyncRequestRegistry()
		{
			_data = new Dictionary<int, AsyncRequest>();
		}

		public void Register(int param, AsyncRequest request)
		{
			lock (_locker)
			{
				if (_data.ContainsKey(param))
				{
					Debugger.Break();
					throw new Exception($"Async request {param} already exists!");
				}

				_data.Add(param, request);
			}
		}

		public void UnRegister(int param)
		{
			lock (_locker)
			{
				_data.Remove(param);
			}
		}

		/// <summary>
		/// An empty response matches the request under key -1. Otherwise the first response item
		/// whose Param is registered wins, and null means no match.
		/// </summary>
		public AsyncRequest Get(CoreServiceResponse response)
		{
			lock (_locker)
			{
				if (response.Count == 0)
				{
					if (_data.ContainsKey(-1))
					{
						return _data[-1];
					}
				}
				else
				{
					foreach (var item in response)
					{
						var param = item.Param;
						if (_data.ContainsKey(param))
						{
							return _data[param];
						}
					}
				}
				return null;
			}
		}

		public IEnumerable<AsyncRequest> GetAll()
		{
			lock (_locker)
			{
				// Copied to a list so callers can iterate it outside the lock.
				return _data.Values.ToList();
			}
		}
	}
}
