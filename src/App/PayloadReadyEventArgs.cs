/*
 * Two event-data types: one carries a byte payload set at construction, the other starts without a
 * buffer; each exposes its bytes for replacement and a handled flag starting false.
 */
using System;

namespace App {
	internal class PayloadReadyEventArgs : EventArgs {
		internal byte[] PayloadData ;
        internal bool Handled = false;
		internal PayloadReadyEventArgs(byte[] payloadData) { this.PayloadData = payloadData; }
		public byte[] Payload {
			get { return PayloadData; }
            set { PayloadData = value; }
		}
        public bool IsHandled {
            get { return Handled; }
            set { Handled = value; }
        }
	}

	internal class BufferEventArgs : EventArgs {
		internal byte[] BufferData ;
        internal bool Handled = false;
		/// <summary>
		/// Leaves BufferData null until something sets Buffer.
		/// </summary>
		public BufferEventArgs() { }
		public byte[] Buffer {
			get { return BufferData; }
            set { BufferData = value; }
		}
        public bool IsHandled {
            get { return Handled; }
            set { Handled = value; }
        }
	}
}
