using System;
using System.Collections.Generic;

using SQLite;

namespace JaldaLin
{
	public partial class SelmerelConnection : SQLiteConnection
	{
		public static readonly int DB_VERSION = 55;
		public static SelmerelConnection Create ()
		{
			string path = SelmerelFileTools.GetDatabasePath ();
			Console.WriteLine ("DB PATH = " + path);
			return new SelmerelConnection (path);
		}

		/// <summary>
		/// FullMutex serializes calls so one connection can be shared across threads, and DateTime
		/// values are stored as integer ticks.
		/// </summary>
		private SelmerelConnection (string path) : base (path, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex, storeDateTimeAsTicks: true)
		{
		}

		public List<T> GetAll<T> () where T : new ()
		{
			return Table<T> ().ToList ();
		}

		public void CreateDatabaseTables () // First time
		{
			CreateTable<ProgramEntity> ();
			CreateTable<Target> ();
			CreateTable<ColorEntity> ();
			CreateTable<LastProgramEntity> ();
			CreateTable<LightEntity> ();
			CreateTable<Layer> ();
			CreateTable<SceneProgram> ();
			CreateTable<ProgramPage> ();
		}

		public void ResetDatabase ()
		{
			// These names are dropped as raw SQL because no mapped type here covers them, while
			// mapped tables are only emptied and keep their schema.
			DropTableIfExist ("colors_library");
			DropTableIfExist ("functions");
			DropTableIfExist ("effects");
			DropTableIfExist ("models");
			DeleteAll<ColorEntity>();
			DeleteAll<LastProgramEntity>();
			DeleteAll<LightEntity>();
			DeleteAll<ProgramEntity>();
			DeleteAll<Target>();
			DeleteAll<SceneProgram>();
			DeleteAll<ProgramPage>();
		}

		void DropTableIfExist (string tableName)
		{
			// SQLite cannot bind a table name as a parameter, so it is concatenated into the
			// statement.
			Execute ("DROP TABLE IF EXISTS " + tableName);
		}

		public int GetDatabaseVersion ()
		{
			return ExecuteScalar<int>("PRAGMA user_version");
		}

		public void SetDatabaseVersion ()
		{
			ExecuteScalar<int>(String.Format("PRAGMA user_version = {0}", DB_VERSION));
		}

		public bool CanBeUpgraded (int oldVersion)
		{
			// Versions below 6 return false, so the upgrade path is not offered for them.
			return (oldVersion >= 6);
		}

		public void UpgradeDatabase (int oldVersion)
		{
			
			// Light rows are cleared on every upgrade, whatever the old version.
			DeleteAll<LightEntity> ();

			if (oldVersion < 14) { // Position update - not all set
				int i = 0, x, y;
				List<Target> allTargets = GetAll<Target> ();
				foreach (var target in allTargets) {
					// Targets are laid out 12 per row in table order, so the target at index 13
					// gets column 1 and row 1.
					x = i % 12;
					y = i / 12;
					i++;
					target.Position = TilePositionCalc.GetPosition(y, x);
				}
				UpdateAll (allTargets, true);
			}


			if (oldVersion < 16) { // Brightness update - not all set
				List<Target> allTargets = GetAll<Target> ();
				foreach (var target in allTargets) {
					// The chained assignment sets all three values to full, 1.0.
					target.Brightness = target.Submaster = target.ProgramBrightness = 1.0;
				}
				UpdateAll (allTargets, true);
			}

			if (oldVersion < 20) { // BPM Range update - all set to 4
				List<ProgramEntity> allPrograms = GetAll<ProgramEntity> ();
				foreach (var p in allPrograms) {
					p.BPMRange = 4;
				}
				UpdateAll (allPrograms, true);
			}

			if (oldVersion < 21) { // LastProgram is now saved as scene number - need to clear it
				List<Target> allTargets = GetAll<Target> ();
				foreach (var target in allTargets) {
					target.LastProgram = -1;
				}
				UpdateAll (allTargets, true);
			}
			if (oldVersion < 41) { // Needs to recalculate new 16 bit speed representation
				List<ProgramEntity> allPrograms = GetAll<ProgramEntity> ();
				foreach (var p in allPrograms) {
					// The stored value is converted in place, so this step must run only once for
					// each database.
					p.Speed16bit = SpeedConvert.To16bit (p.Speed16bit);
				}
				UpdateAll (allPrograms, true);
				List<LastProgramEntity> lastPrograms = GetAll<LastProgramEntity> ();
				foreach (var lp in lastPrograms) {
					lp.Speed16bit = SpeedConvert.To16bit (lp.Speed16bit);
				}
				UpdateAll (lastPrograms, true);
			}
			if (oldVersion < 52) {
				List<ProgramEntity> allPrograms = GetAll<ProgramEntity> ();
				foreach (var p in allPrograms) {
					if (!p.IsTile) {
						p.IsTile = true;
					}
					Guid emptyGuid = Guid.Empty;
					if (emptyGuid.Equals (p.UniqueId)) {
						p.UniqueId = Guid.NewGuid ();
					}
				}
				UpdateAll (allPrograms, true);
			}
			if (oldVersion < 53) { // New empty Updated At timestamp
				List<LightEntity> lightEntities = GetAll<LightEntity> ();
				foreach (var entity in lightEntities) {
					entity.UpdatedAt = 0;
				}
			}
		}
	}
}
