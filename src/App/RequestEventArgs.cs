/*
 * Event data handing handlers an HttpWebRequest, exposed through a getter-only Request property.
 */
using System;
using System.Net;

namespace App {
	internal class RequestEventArgs : EventArgs {
		internal HttpWebRequest WebRequest ;
		internal RequestEventArgs(HttpWebRequest webRequest) { this.WebRequest = webRequest; }
		public HttpWebRequest Request {
			get { return WebRequest; }
		}
	}
}
