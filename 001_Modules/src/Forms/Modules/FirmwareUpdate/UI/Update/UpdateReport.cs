/*
 * Builds a plain-text report of the scheduler queue. The report starts with an app and device
 * header. Then, for each queued task that has a result, it lists the task and result info, light
 * counts per firmware version before and after, stage timings and any error message. It ends with
 * a footer. All sections append to one builder, so Build is meant to run once per instance: a
 * second call appends a second copy.
 */
namespace JaldaLin
{
	using System.Text;
	using System.Linq;
	using System.Collections.Generic;

	public class UpdateReport
	{
		readonly StringBuilder _builder;

		public UpdateReport()
		{
			_builder = new StringBuilder();
		}

		public string Build()
		{
			AddHeader();
			AddTasks();
			AddFooter();
			return _builder.ToString();
		}

		void AddHeader()
		{
			var system = SystemInfo.Current;
			var platform = system.IsAndroid ? "Android" : "iOS";
			_builder.AppendLine($"App version:{system.AppVersion} build:{system.AppBuild}");
			_builder.AppendLine($"Platform:{platform}, Device:{system.DeviceName}");
			_builder.AppendLine();
		}

		void AddFooter()
		{
			_builder.AppendLine($"======== end of report ========");
		}

		void AddTasks()
		{
			// The queue is filtered and copied with ToList, so tasks without a result are left out
			// and the loop works on a snapshot.
			foreach (var task in FirmwareBroadcastScheduler.Current.Queue.Where(t => t.Result != null).ToList())
			{
				_builder.AppendLine("======================================");
				AddTask(task);
			}
		}

		void AddTask(FirmwareBroadcastTask task)
		{
			var result = task.Result;

			_builder.AppendLine(task.Info);
			_builder.AppendLine(result.Info);

			AddLights("Before", result.LightsBefore);
			_builder.AppendLine();
			AddLights("After", result.LightsAfter);
			_builder.AppendLine();
			_builder.AppendLine();

			foreach (var s in result.Watch.Stages)
			{
				// Milliseconds become seconds shown to two decimals, so 1534 ms prints as 1.53
				// seconds.
				var seconds = s.ElapsedMilliseconds * 0.001;
				_builder.AppendLine($"{s.Key}: {seconds:N2} seconds");
			}

			if (!string.IsNullOrEmpty(result.ErrorMessage))
			{
				_builder.AppendLine($"ErrorMessage:" + result.ErrorMessage);
			}
		}

		/// <summary>
		/// Each key is a version number, turned into its display string, and each value is the
		/// number of lights on that version.
		/// </summary>
		void AddLights(string name, Dictionary<int,int> data)
		{
			_builder.AppendLine($"{name}:");

			_builder.AppendLine(">>>>>>>>");
			foreach (var d in data)
			{
				var version = d.Key;
				var count = d.Value;
				var name_1 = FirmwareVersion.CreateFromVersionNumber(version);
				_builder.AppendLine($"{name_1.VersionStringUser}: {count} light(s)");
			}

			_builder.AppendLine("<<<<<<<<");
		}
	}
}
