/*
 * Event data that hands two byte arrays to handlers, with Handled and Cancel flags that handlers
 * can set and the raising code reads back afterwards; both flags start false.
 */
using System;

namespace App
{
	class BinaryDataEventArgs : EventArgs
	{
		internal byte[] FirstBuffer = null, SecondBuffer = null;
		internal bool HandledValue = false;
		internal bool CancelValue = false;
		/// <summary>
		/// Keeps the references exactly as passed, null included, and First and Second return those
		/// same arrays.
		/// </summary>
		internal BinaryDataEventArgs(byte[] FirstBuffer, byte[] SecondBuffer)
		{
			this.FirstBuffer = FirstBuffer;
			this.SecondBuffer = SecondBuffer;
		}
		public bool Handled
		{
			get { return this.HandledValue; }
			set { this.HandledValue = value; }
		}
		public byte[] First
		{
			get { return this.FirstBuffer; }
		}
		public byte[] Second
		{
			get { return this.SecondBuffer; }
		}
		public bool Cancel
		{
			get { return this.CancelValue; }
			set { this.CancelValue = value; }
		}
	}
}
