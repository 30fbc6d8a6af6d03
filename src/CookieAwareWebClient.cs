/*
 * A WebClient subclass that records the Set-Cookie headers of each response, keyed by the
 * response's host. Both GetWebResponse overloads, one sync and one async, do the same capture. The
 * nested CookieContainer is a private host-to-string map. Inside this class it hides
 * System.Net.CookieContainer.
 */
using System;
using System.Collections.Generic;
using System.Net;

public class CookieAwareWebClient : WebClient
{
	private CookieContainer cookies;
	
	public CookieAwareWebClient()
	{
		cookies = new CookieContainer();
	}
	
	protected override WebResponse GetWebResponse(WebRequest request, IAsyncResult result)
	{
		WebResponse response = base.GetWebResponse(request, result);
		// This local hides the field of the same name, which is why the store below uses
		// this.cookies.
		String[] cookies = response.Headers.GetValues("Set-Cookie");
		if (cookies != null && cookies.Length > 0)
		{
			string concatenatedCookies = string.Empty;
			foreach(string cookie in cookies)
			{
				// Several headers are joined with no separator. Each response replaces the host's
				// earlier entry instead of merging with it.
				concatenatedCookies += cookie;
			}
			this.cookies[response.ResponseUri] = concatenatedCookies;
		}
		return response;
	}
	
	protected override WebResponse GetWebResponse(WebRequest request)
	{
		WebResponse response = base.GetWebResponse(request);
		String[] cookies = response.Headers.GetValues("Set-Cookie");
		if (cookies != null && cookies.Length > 0)
		{
			string concatenatedCookies = string.Empty;
			foreach(string cookie in cookies)
			{
				concatenatedCookies += cookie;
			}
			this.cookies[response.ResponseUri] = concatenatedCookies;
		}
		return response;
	}

	private class CookieContainer
	{
		private Dictionary<string, string> _cookies;

		public CookieContainer()
		{
			_cookies = new Dictionary<string, string>();
		}

		public string this[Uri url]
		{
			get
			{
				string cookie;
				// Only Uri.Host is used as the key, so all paths and ports of one host share an
				// entry. An unknown host gives null.
				if (_cookies.TryGetValue(url.Host, out cookie))
					return cookie;
				return null;
			}
			set
			{
				_cookies[url.Host] = value;
			}
		}
	}
}
