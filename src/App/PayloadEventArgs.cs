/*
 * Event data holding a byte payload that handlers may read or replace, plus a handled flag that
 * starts false and handlers can set.
 */
using System;

namespace App {
	internal class PayloadEventArgs : EventArgs {
		internal byte[] PayloadData ;
        internal bool Handled = false;
		internal PayloadEventArgs(byte[] payloadData) { this.PayloadData = payloadData; }
		public byte[] Payload {
			get { return PayloadData; }
            set { PayloadData = value; }
		}
        public bool IsHandled {
            get { return Handled; }
            set { Handled = value; }
        }
	}
}
