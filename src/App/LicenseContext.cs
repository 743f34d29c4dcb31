using System;
using System.Drawing;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace App
{
	/// <summary>
	/// Licence state of the grids and the storage of their trial: UsageTracker saves its state through
	/// Load / Save into one file under the user's local application data, named from the storage name.
	/// Without a verified key a grid runs as a trial of TrialDays days under the trial key.
	/// </summary>
	internal class LicenseContext
	{
		private const int TrialDays = 30;
		private static readonly string TrialKey = StringTable.GetString(1117);
		private string path;
		private UsageTracker tracker;

		internal LicenseContext(AppInfo state, string message, string storageName)
		{
			LicenseState = state;
			LicenseMessage = message;
			string name;
			using (SHA1 sha = SHA1.Create())
			{
				name = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(storageName))).Replace("-", "");
			}
			path = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), typeof(LicenseContext).Assembly.GetName().Name), name);
		}

		internal AppInfo LicenseState { get; set; }
		internal string LicenseMessage { get; set; }
		internal string LicenseKey { get; set; }

		#region storage
		internal bool IsEnabled
		{
			get { return path != null; }
		}

		internal byte[] Load()
		{
			if (!IsEnabled) throw new ObjectDisposedException(GetType().Name);
			return File.Exists(path) ? File.ReadAllBytes(path) : null;
		}

		internal void Save(byte[] state)
		{
			if (!IsEnabled) throw new ObjectDisposedException(GetType().Name);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllBytes(path, state);
		}

		internal void Dispose()
		{
			path = null;
			tracker = null;
		}
		#endregion storage

		/// <summary> The trial's usage, loaded on first use, which counts as this process's run. </summary>
		private UsageTracker Tracker
		{
			get
			{
				if (tracker == null)
				{
					tracker = new UsageTracker(this);
					tracker.RecordRun();
				}
				return tracker;
			}
		}

		/// <summary>
		/// A key other than the trial key would verify only against the maker's public key, which is
		/// not part of the sources; so every such key is rejected.
		/// </summary>
		internal bool IsKeyRejected
		{
			get { return !string.IsNullOrEmpty(LicenseKey) && LicenseKey != TrialKey; }
		}

		/// <summary> Without a key, or with the trial key, a grid runs as a trial. </summary>
		internal bool IsTrial()
		{
			return string.IsNullOrEmpty(LicenseKey) || LicenseKey == TrialKey;
		}

		/// <summary> A trial past its days, or one whose clock was set back, has expired. </summary>
		internal bool IsExpired
		{
			get { return IsTrial() && (Tracker.IsExpired || Tracker.DaysSinceInstall > TrialDays); }
		}

		private int DaysLeft
		{
			get { return IsExpired ? 0 : TrialDays + 1 - Tracker.DaysSinceInstall; }
		}

		internal LicenseValidationStatus ValidationStatus
		{
			get
			{
				if (string.IsNullOrEmpty(LicenseKey)) return LicenseValidationStatus.KeyMissing;
				if (IsKeyRejected) return LicenseValidationStatus.KeyRejected;
				return IsExpired ? LicenseValidationStatus.TrialExpired : LicenseValidationStatus.Valid;
			}
		}

		/// <summary> A key that is not rejected is held (the trial key after the first grid). </summary>
		internal bool HasStoredLicense()
		{
			return !string.IsNullOrEmpty(LicenseKey) && !IsKeyRejected;
		}

		/// <summary>
		/// Shows the licence prompt. True only when the user continues an unexpired trial or enters a
		/// key that verifies; closing the prompt undoes this run's count, a rejected key is counted.
		/// </summary>
		internal bool ProcessRequest(LicenseRequest request)
		{
			using (Form form = new Form())
			{
				form.Text = request.Caption;
				form.FormBorderStyle = FormBorderStyle.FixedDialog;
				form.StartPosition = FormStartPosition.CenterScreen;
				form.MinimizeBox = form.MaximizeBox = form.ShowInTaskbar = false;
				form.ClientSize = new Size(360, 150);
				Label message = new Label { Text = request.Message + Environment.NewLine + LicenseMessage, Bounds = new Rectangle(10, 10, 340, 48) };
				Label days = new Label { Text = "Days left: " + DaysLeft, Bounds = new Rectangle(10, 62, 340, 20) };
				TextBox key = new TextBox { Bounds = new Rectangle(10, 86, 340, 20) };
				Button continueButton = new Button { Text = "Continue", DialogResult = DialogResult.OK, Bounds = new Rectangle(190, 116, 75, 24) };
				Button closeButton = new Button { Text = "Close", DialogResult = DialogResult.Cancel, Bounds = new Rectangle(275, 116, 75, 24) };
				form.Controls.AddRange(new Control[] { message, days, key, continueButton, closeButton });
				form.AcceptButton = continueButton;
				form.CancelButton = closeButton;
				if (form.ShowDialog() != DialogResult.OK)
				{
					Tracker.RollbackIncrement();
					return false;
				}
				if (key.Text.Trim().Length > 0)
				{
					LicenseKey = key.Text.Trim();
					if (IsKeyRejected) Tracker.ExtraCount++;
				}
				return ValidationStatus == LicenseValidationStatus.Valid;
			}
		}
	}
}
