/*
 * Checks the grid's licence flow: the prompt shown for the first grid, trial expiry, a refused
 * key, and the usage counters behind them. LicencePrompt clicks a prompt button from a Forms
 * timer, so it must be started before the grid whose creation shows the prompt. InNewProcess runs
 * a static scenario in a fresh AppDomain with XDG_DATA_HOME set to a new temporary folder. It
 * hands in the day count through the domain data slot "days" and reads the answer back from
 * "result". The counter tests build a LicenseContext on their own empty folder with Storage and
 * drive UsageTracker directly, and Dispose deletes every folder made.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using App;
using Xunit;
using PropertyGrid = RenbeTra.SmartPropertyGrid.PropertyGrid;

namespace Tests
{
	/// <summary>
	/// Answers the licence prompt the way a user does: a Forms timer finds the open prompt and clicks
	/// one of its buttons ("Continue" or "Close"). Start it before creating the first grid.
	/// </summary>
	internal static class LicencePrompt
	{
		/// <summary>
		/// It is static, so each AppDomain has its own copy, and each scenario reads the copy in
		/// the domain it runs in.
		/// </summary>
		internal static bool Answered;

		internal static void Answer(string button)
		{
			// The timer ticks every 100 ms on the thread's message loop until a matching button
			// appears, and it is disposed before the click so it fires no more.
			Timer timer = new Timer { Interval = 100 };
			timer.Tick += delegate
			{
				// Only the direct child controls of each open form are searched, not nested ones.
				foreach (Form form in Application.OpenForms)
					foreach (Control control in form.Controls)
						if (control is Button && control.Text == button)
						{
							timer.Dispose();
							Answered = true;
							((Button)control).PerformClick();
							return;
						}
			};
			timer.Start();
		}
	}

	/// <summary>
	/// The grid tests run in a new AppDomain each: the grid's licence state and instance count are
	/// statics, so only there is a grid "the first grid of a process". XDG_DATA_HOME (Mono's local
	/// application data) points at an empty folder, which makes a fresh profile.
	/// </summary>
	public class LicenceTests : IDisposable
	{
		/// <summary>
		/// Every temporary profile folder made by this test instance, each removed in Dispose.
		/// </summary>
		private readonly List<string> dirs = new List<string>();

		public void Dispose()
		{
			foreach (string dir in dirs)
				if (Directory.Exists(dir)) Directory.Delete(dir, true);
		}

		private string NewProfile()
		{
			// A GUID in "N" form gives a unique name under the temp path; the folder itself is not
			// created here.
			string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			dirs.Add(dir);
			return dir;
		}

		private string InNewProcess(CrossAppDomainDelegate scenario, int daysSinceInstall)
		{
			// The old value may be null, and finally then passes null back, which removes the
			// variable again.
			string old = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", NewProfile());
			// The new domain uses the current domain's setup, so the test assembly and its
			// references load there.
			AppDomain domain = AppDomain.CreateDomain("process", null, AppDomain.CurrentDomain.SetupInformation);
			try
			{
				domain.SetData("days", daysSinceInstall);
				// DoCallBack needs a static method. The scenario runs with the new domain's own
				// statics, so its grid is that domain's first grid.
				domain.DoCallBack(scenario);
				return (string)domain.GetData("result");
			}
			finally
			{
				// Unloading discards the domain's statics, so the next scenario again starts with
				// no grid.
				AppDomain.Unload(domain);
				Environment.SetEnvironmentVariable("XDG_DATA_HOME", old);
			}
		}

		/// <summary>
		/// Returns true when any pixel of the 3×3 block around (x, y), clipped to the bitmap's
		/// edges, is exactly LightGray, so a thin line one pixel off the point still counts.
		/// </summary>
		private static bool Gray(Bitmap bitmap, int x, int y)
		{
			for (int i = Math.Max(x - 1, 0); i <= Math.Min(x + 1, bitmap.Width - 1); i++)
				for (int j = Math.Max(y - 1, 0); j <= Math.Min(y + 1, bitmap.Height - 1); j++)
					if (bitmap.GetPixel(i, j).ToArgb() == Color.LightGray.ToArgb()) return true;
			return false;
		}

		private static bool PaintsCross(PropertyGridControl grid)
		{
			using (Bitmap bitmap = new Bitmap(grid.ClientSize.Width, grid.ClientSize.Height))
			using (Graphics g = Graphics.FromImage(bitmap))
			{
				// Calls Control's protected OnPaint by reflection so the grid draws into the
				// bitmap as it does into its window.
				typeof(Control).GetMethod("OnPaint", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(grid, new object[] { new PaintEventArgs(g, grid.ClientRectangle) });
				int w = grid.LabelWidth + grid.ExtraWidth, h = grid.ClientSize.Height;
				// All three points must be grey. For w = 120 and h = 200 they are (60,100),
				// (30,50) and (30,150).
				return Gray(bitmap, w / 2, h / 2) && Gray(bitmap, w / 4, h / 4) && Gray(bitmap, w / 4, h * 3 / 4);
			}
		}

		private static void FirstGridInTrial()
		{
			LicencePrompt.Answer("Continue");
			PropertyGridControl grid = new PropertyGrid { Size = new Size(300, 200) }.InternalGrid;
			// The result joins three flags: whether the prompt was answered, whether the context
			// is in trial, and whether the cross is painted.
			AppDomain.CurrentDomain.SetData("result", LicencePrompt.Answered + " " + PropertyGridControl.licenseContext.IsTrial() + " " + PaintsCross(grid));
		}

		private static void KeySetAfterTheFirstGrid()
		{
			LicencePrompt.Answer("Continue");
			PropertyGridControl grid = new PropertyGrid { Size = new Size(300, 200) }.InternalGrid;
			bool refused = false;
			try
			{
				// Any exception from SetLicenseKey counts as a refusal.
				PropertyGrid.SetLicenseKey("ABCD-EFGH-IJKL-MNOP");
			}
			catch (Exception)
			{
				refused = true;
			}
			AppDomain.CurrentDomain.SetData("result", refused + " " + PaintsCross(grid));
		}

		private static void FirstGridAfterTrial()
		{
			// Stores the day count passed in through "days" in this domain's fresh profile before
			// the first grid is built.
			new UsageTracker(PropertyGridControl.licenseContext).DaysSinceInstall = (int)AppDomain.CurrentDomain.GetData("days");
			LicencePrompt.Answer("Continue");
			try
			{
				// The constructor shows the prompt, and an expired trial makes it throw
				// LicenseException even after Continue is clicked.
				new PropertyGrid();
				AppDomain.CurrentDomain.SetData("result", LicencePrompt.Answered + " built");
			}
			catch (App.LicenseException)
			{
				AppDomain.CurrentDomain.SetData("result", LicencePrompt.Answered + " LicenseException");
			}
		}

		[Fact]
		public void FirstGridPromptsAndRunsAsTrialWithCross()
		{
			Assert.Equal("True True True", InNewProcess(FirstGridInTrial, 0));
		}

		[Theory]
		[InlineData(30)]	// installed 30 days ago: day 31 of a 30-day trial
		[InlineData(-2)]	// install date after today: the clock was set back
		public void PromptRefusesAnExpiredTrial(int daysSinceInstall)
		{
			Assert.Equal("True LicenseException", InNewProcess(FirstGridAfterTrial, daysSinceInstall));
		}

		[Fact]
		public void SetLicenseKeyRefusesAKeyThatFailsAndTheGridKeepsItsCross()
		{
			Assert.Equal("True True", InNewProcess(KeySetAfterTheFirstGrid, 0));
		}

		private LicenseContext Storage()
		{
			string old = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", NewProfile());
			try
			{
				// The context is created while the variable names the new folder, and the counter
				// tests use it after the variable is restored.
				return new LicenseContext(AppInfo.Licensed, null, "tracker");
			}
			finally
			{
				Environment.SetEnvironmentVariable("XDG_DATA_HOME", old);
			}
		}

		[Fact]
		public void SeveralRunsOnOneDayCountOneDay()
		{
			LicenseContext storage = Storage();
			UsageTracker tracker = new UsageTracker(storage);
			tracker.RecordRun();
			tracker.RecordRun();
			// A second tracker on the same storage adds to the same stored counts, so three runs
			// on one day count as one day.
			new UsageTracker(storage).RecordRun();
			tracker = new UsageTracker(storage);
			Assert.Equal(1, tracker.DayCount);
			Assert.Equal(3, tracker.RunCount);
			// The day of install reads as day 1, not day 0.
			Assert.Equal(1, tracker.DaysSinceInstall);
		}

		[Fact]
		public void CountersStopAt32767()
		{
			UsageTracker tracker = new UsageTracker(Storage());
			// 32767 is short.MaxValue. A run past it and a day count of 40000 both stop there.
			tracker.DayCount = 32767;
			tracker.RunCount = 32767;
			tracker.RecordRun();
			tracker.DaysSinceInstall = 40000;
			Assert.Equal(new[] { 32767, 32767, 32767 }, new[] { tracker.DayCount, tracker.RunCount, tracker.DaysSinceInstall });
		}

		[Fact]
		public void ClockSetBackExpiresTheTrial()
		{
			LicenseContext storage = Storage();
			// Puts the install date two days after today, as happens when the clock is set back.
			new UsageTracker(storage).DaysSinceInstall = -2;
			UsageTracker tracker = new UsageTracker(storage);
			// Loading finds the install date ahead of the clock: every counter reads as used up.
			Assert.Equal(new[] { 32767, 32767, 32767 }, new[] { tracker.DayCount, tracker.RunCount, tracker.DaysSinceInstall });
			Assert.True(tracker.IsExpired);
		}

		[Fact]
		public void RollbackIncrementUndoesTheLastRun()
		{
			UsageTracker tracker = new UsageTracker(Storage());
			tracker.RecordRun();
			// The rollback undoes both the run and the day it opened, so the next run counts as
			// day 1 again.
			tracker.RollbackIncrement();
			Assert.Equal(0, tracker.DayCount);
			Assert.Equal(0, tracker.RunCount);
			tracker.RecordRun();
			Assert.Equal(1, tracker.DayCount);
		}
	}
}
