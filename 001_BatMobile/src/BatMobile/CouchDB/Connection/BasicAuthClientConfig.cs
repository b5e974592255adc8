/*
 * Applies HTTP Basic authentication: the login and password stored by the constructor go into the
 * Authorization header of every request passed to ApplyHeaders.
 */
using System;
using System.Net.Http.Headers;
using System.Text;

namespace BatMobile.CouchDB.Connection
{
	public class BasicAuthClientConfig : ClientConfigBase
	{
		protected readonly string _login;
		protected readonly string _password;
		
		public BasicAuthClientConfig(string username, string password)
		{
			_login = username;
			_password = password;
		}

		public override void ApplyHeaders(HttpRequestHeaders headers)
		{
			// Joins the login and password with a colon, then UTF-8 and Base64 encodes them; for
			// example login "a" and password "b" become "YTpi".
			headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(_login + ":" + _password) ));
		}
	}
}
