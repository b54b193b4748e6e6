/*
 * Fills the scheduler queue with firmware tasks for every product that is not a bridge, and then
 * runs the scheduler. The four presets differ only in which versions they queue and in what order.
 * For products A and B, EachLatestLast queues A-latest, A-last, B-latest, B-last.
 * EachLatestEachLast queues A-latest, B-latest, A-last, B-last. EachLatest and EachLast queue only
 * one of the two versions per product.
 */
namespace JaldaLin
{
	using System;
	using System.Linq;

	public static class UpdateQueueWizard
	{
		const string TAG = "FirmwareBroadcastScheduler/UpdateQueueWizard";

		/// <summary>
		/// Runner is called only after all tasks for the preset are queued.
		/// </summary>
		static void Worker(Action<System.Collections.Generic.List<ProductInfo>> creator)
		{
			Logger.Info(TAG);

			var infos = DataService.Instance.ProductsInfos
					.Where(pi => !pi.IsBridge)
					.ToList();

			creator.Invoke(infos);

			FirmwareBroadcastScheduler.Current.Runner();
		}

		public static void EachLatestLast()
		{
			Logger.Info(TAG);
			
			Worker(infos =>
				{
					foreach (var info in infos)
					{
						// first latest
						Create(info, info.Latest);

						// then last
						Create(info, info.Last);
					}
				});
		}

		public static void EachLatestEachLast()
		{
			Logger.Info(TAG);
			
			Worker(infos =>
				{
					// first all latest
					foreach (var info in infos)
					{
						Create(info, info.Latest);
					}

					// then all last
					foreach (var info in infos)
					{
						Create(info, info.Last);
					}
				});
		}

		public static void EachLatest()
		{
			Logger.Info(TAG);
			Worker(infos =>
			{
				foreach (var info in infos)
				{
					Create(info, info.Latest);
				}
			});
		}

		public static void EachLast()
		{
			Logger.Info(TAG);
			Worker(infos =>
			{
				foreach (var info in infos)
				{
					Create(info, info.Last);
				}
			});
		}

		/// <summary>
		/// A product with no such version is skipped. Each created task is set to go through the
		/// bridge.
		/// </summary>
		static void Create(ProductInfo info, FirmwareVersion version)
		{
			if (version == null)
			{
				return;
			}

			var task = new FirmwareBroadcastTask(info.Key, version, useBridge: true, beta_allowAndroidFilesInIos: true);
			Logger.Info(TAG, $"task:{task}");
			FirmwareBroadcastScheduler.Current.Queue.Add(task);
		}
	}
}
