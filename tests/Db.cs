/*
 * Each test gets a new SQLite file, test.db, in the app's base directory. The Db constructor
 * rebuilds it from two SQL scripts, and xUnit builds a new test-class instance for every test.
 * Site adds an ASP.NET host on top of that: the first Page call points a copied Web.config at
 * test.db and starts the host, and later calls reuse it. Host runs one request per call and
 * carries a single cookie string from one call to the next. Parallel runs are turned off because
 * every test shares the one database file and the static host.
 */
using System;
using System.IO;
using System.Web;
using System.Web.Hosting;
using Mono.Data.Sqlite;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Ixlelin.UserPanel.Tests
{
	/// <summary>A fresh database made from the project's two SQL files.</summary>
	public abstract class Db
	{
		/// <summary>
		/// The scripts, test.db and the Web.config template are all found in or under this
		/// directory.
		/// </summary>
		protected static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;

		protected Db()
		{
			// File.Delete does not throw when the file is missing, so the first run works too.
			// Opening a connection then creates an empty file.
			File.Delete(Path.Combine(Bin, "test.db"));
			// The two texts are joined with no separator, so framework.sql must end on a complete
			// statement.
			Sql(File.ReadAllText(Path.Combine(Bin, "framework.sql")) + File.ReadAllText(Path.Combine(Bin, "UID02117A.sql")));
		}

		protected static void Sql(string sql)
		{
			// Each call opens its own connection, so rows written here can be seen by contexts
			// opened later.
			using (var conn = new SqliteConnection("Data Source=" + Path.Combine(Bin, "test.db")))
			{
				conn.Open();
				using (var command = new SqliteCommand(sql, conn))
					command.ExecuteNonQuery();
			}
		}
	}

	/// <summary>The page served by the ASP.NET host from the project's Web.config, its database pointed at the test's.</summary>
	public abstract class Site : Db
	{
		/// <summary>
		/// This is static, so one host and its app domain live on across every test in the process.
		/// </summary>
		private static Host _Host;
		/// <summary>
		/// Each test-class instance starts with an empty cookie, which gives each test its own
		/// session.
		/// </summary>
		private string _Cookie = "";

		protected string Page(string query)
		{
			if (_Host == null)
			{
				// The site root is the parent of bin. For example, "/app/bin/" is trimmed to
				// "/app/bin", which gives "/app". Only '/' is trimmed.
				string site = Path.GetDirectoryName(Bin.TrimEnd('/'));
				// The Web.config must be written before the host starts, because the application
				// reads it at startup.
				File.WriteAllText(Path.Combine(site, "Web.config"), File.ReadAllText(Path.Combine(Bin, "Web.config")).Replace("App_Data/UID02117A.db", "bin/test.db"));
				_Host = (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", site);
			}
			// Passing the cookie by ref lets a cookie set in one response go out with the next
			// request.
			return _Host.Run(query, ref _Cookie);
		}
	}

	/// <summary>
	/// The host lives in the app domain that CreateApplicationHost makes. Calls reach it through a
	/// proxy, so Run's arguments and results cross domains as strings.
	/// </summary>
	public class Host : MarshalByRefObject
	{
		public string Run(string query, ref string cookie)
		{
			var writer = new StringWriter();
			var request = new Request(query, writer, cookie);
			HttpRuntime.ProcessRequest(request);
			// The cookie is read only after ProcessRequest returns, once the response headers have
			// been sent.
			cookie = request.Cookie;
			return writer.ToString();
		}

		private class Request : SimpleWorkerRequest
		{
			public string Cookie;

			public Request(string query, TextWriter writer, string cookie) : base("UID02117A.aspx", query, writer)
			{
				Cookie = cookie;
			}

			public override string GetKnownRequestHeader(int index)
			{
				// Only the Cookie header comes from the stored string. Every other known header
				// goes to the base class.
				return index == HeaderCookie ? Cookie : base.GetKnownRequestHeader(index);
			}

			public override void SendKnownResponseHeader(int index, string value)
			{
				// Only the name=value part is kept, so it can be sent back as it is. For example,
				// "S=abc; path=/" becomes "S=abc". Each new cookie replaces the one before it.
				if (index == HeaderSetCookie)
					Cookie = value.Split(';')[0];
			}

			public override void SendUnknownResponseHeader(string name, string value)
			{
				if (name == "Set-Cookie")
					Cookie = value.Split(';')[0];
			}
		}
	}
}
