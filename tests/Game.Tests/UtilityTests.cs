using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using Xunit;

public class UtilityTests : EngineTest
{
	[Fact]
	public void CryptoRoundTripsPrintableTextAndLeavesOtherCharacters()
	{
		// The 'ë' and the trailing newline lie outside the printable range from space to tilde, so
		// the test expects them to pass through Encrypt unchanged while every other character is
		// replaced.
		string text = "Score=12345;Name=Zoë ~end~\n";
		string secret = Crypto.Encrypt(text);

		Assert.NotEqual(text, secret);
		Assert.Equal('ë', secret[text.IndexOf('ë')]);
		Assert.Equal('\n', secret[secret.Length - 1]);
		// Each output character must be one of the two pass-through characters or printable ASCII,
		// codes 32 to 126.
		Assert.All(secret.ToCharArray(), c => Assert.True(c == 'ë' || c == '\n' || (c >= ' ' && c <= '~')));
		Assert.Equal(text, Crypto.Decrypt(secret));
	}

	[Fact]
	public void XmlReader8BitReadsTheNextElementsContent()
	{
		XmlReader8Bit reader = new XmlReader8Bit("<rss><item><title>First</title></item><item><title>Ünïcode &amp; more</title></item></rss>");

		Assert.True(reader.ReadToFollowing("title"));
		Assert.Equal("First", reader.ReadElementContentAsString());
		// After the first title has been read, this finds the second item, so the next title
		// search lands inside it.
		Assert.True(reader.ReadToFollowing("item"));
		Assert.True(reader.ReadToFollowing("title"));
		// ReadInnerXml is expected to return the raw markup, so the entity stays as "&amp;" rather
		// than being decoded to "&".
		Assert.Equal("Ünïcode &amp; more", reader.ReadInnerXml());
		// Returns false once no element of that name remains after the current position.
		Assert.False(reader.ReadToFollowing("link"));

		// each call moves on to the next element of the name, as a loop over a list's items does
		XmlReader8Bit items = new XmlReader8Bit("<item>1</item><item>2</item>");
		Assert.True(items.ReadToFollowing("item"));
		Assert.True(items.ReadToFollowing("item"));
		Assert.Equal("2", items.ReadElementContentAsString());
		Assert.False(items.ReadToFollowing("item"));
	}

	[Fact]
	public void CountUpTextCountsEachValueAtItsOwnPaceAndStopsAtItsEnd()
	{
		// A UI object is created and the loop stepped once before the count starts.
		new GameObject("UI").AddComponent<UI>();
		UITextGO points = new GameObject("PointsTxt").AddComponent<UITextGO>();
		EngineLoop.Step();
		// Both values go from 0 to 100 with linear easing: the first over 1 second and the second
		// over 2, each formatted with no decimals.
		Utility.CountUpText(points, "{0} / {1}", null, new Utility.CountUpParams(0f, 100f, 1f, "F0", Easing.Linear.easeIn), new Utility.CountUpParams(0f, 100f, 2f, "F0", Easing.Linear.easeIn));

		// After 1 second the first value is near 100 and the second is halfway, near 50. The
		// five-unit ranges allow for frame timing.
		EngineLoop.Run(1f);
		int[] shown = Array.ConvertAll(points.uitextI.text.Split(" / "), int.Parse);
		Assert.InRange(shown[0], 95, 100);
		Assert.InRange(shown[1], 45, 50);
		// Three seconds in total is past both durations, so both values must rest exactly at 100.
		EngineLoop.Run(2f);
		Assert.Equal("100 / 100", points.uitextI.text);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void ColorHSVConvertsBothWaysAndLerpsTheShortWayRoundTheHueCircle()
	{
		// For (1, 0.5, 0), max is 1 and min is 0. Hue is 60 × (0.5 − 0) = 30°, kept as the
		// fraction 30/360. Saturation is (1 − 0)/1 = 1, and value is 1.
		ColorHSV orange = new Color(1f, 0.5f, 0f).ToHSV();
		Assert.Equal(30f / 360f, orange.h, 4);
		Assert.Equal(1f, orange.s, 4);
		Assert.Equal(1f, orange.v, 4);
		Color back = orange.ToRGB();
		Assert.Equal(0.5f, back.g, 4);
		Assert.Equal(0f, back.b, 4);

		// Red is at hue 0° and blue at 240°. The short way goes backwards through 300°, so the
		// halfway point is magenta (1, 0, 1). The long way would give green at 120°.
		Color magenta = Color.red.HSVLerp(0.5f, Color.blue);
		Assert.Equal(1f, magenta.r, 4);
		Assert.Equal(0f, magenta.g, 4);
		Assert.Equal(1f, magenta.b, 4);

		// 30° − 60° = −30°, which wraps round to 330°.
		orange.ShiftHue(-60f);
		Assert.Equal(330f / 360f, orange.h, 4);
	}

	[Fact]
	public void LocatorManagerFindsActiveLocatorsByNameAndRefreshesAfterOneIsDestroyed()
	{
		// Only active objects whose names carry the Locator_ prefix should be found, in creation
		// order, so the inactive one is excluded.
		GameObject goal1 = new GameObject("Locator_Goal"), goal2 = new GameObject("Locator_Goal");
		GameObject hidden = new GameObject("Locator_Goal");
		hidden.active = false;
		GameObject camera = new GameObject("Locator_Camera");
		LocatorManager locators = new GameObject("Locators").AddComponent<LocatorManager>();

		Assert.Equal(new[] { goal1, goal2 }, locators.GetLocatorList("Goal"));
		Assert.Same(camera, locators.GetLocator("Camera"));
		Assert.True(locators.Exists("Camera"));
		Assert.Null(locators.GetLocator("Nothing"));

		// The list must reflect the removal and the later addition without any explicit refresh
		// call.
		UnityEngine.Object.DestroyImmediate(goal1);
		GameObject goal3 = new GameObject("Locator_Goal");
		Assert.Equal(new[] { goal2, goal3 }, locators.GetLocatorList("Goal"));
	}

	[Fact]
	public void BalconyStatsAreInterpolatedBetweenConfiguredFloorsAndClampedOutside()
	{
		// Only rows 0 and 4 of column 0 are configured. Rows in between are expected to be
		// interpolated from them.
		BSEnvironmentStatsAsset stats = ScriptableObject.CreateInstance<BSEnvironmentStatsAsset>();
		stats.NumRows = 5;
		stats.Get(0, 0).m_HitBoxSize = new Vector2(1f, 2f);
		stats.Get(0, 0).m_MinTimeWindow = 1f;
		stats.Get(0, 0).m_MaxTimeWindow = 2f;
		stats.Get(4, 0).m_HitBoxSize = new Vector2(5f, 10f);
		stats.Get(4, 0).m_MinTimeWindow = 5f;
		stats.Get(4, 0).m_MaxTimeWindow = 6f;

		// Row 2 is halfway between rows 0 and 4. Hit box (1+5)/2 = 3 and (2+10)/2 = 6, min window
		// (1+5)/2 = 3, max window (2+6)/2 = 4.
		BSEnvironmentStatsAsset.BalconyStats middle = stats.GetStatsFor(2, 0);
		Assert.Equal(new Vector2(3f, 6f), middle.m_HitBoxSize);
		Assert.Equal(3f, middle.m_MinTimeWindow, 4);
		Assert.Equal(4f, middle.m_MaxTimeWindow, 4);
		// Row 9 is beyond the last row and column 3 is beyond the single column, so the stored row
		// 4, column 0 entry itself comes back.
		Assert.Same(stats.Get(4, 0), stats.GetStatsFor(9, 3));
		Assert.Same(stats.Get(1, 0), stats.GetStatsFor(-1, 0));

		stats.NumColumns = 2;
		Assert.Equal(new Vector2(1f, 2f), stats.GetStatsFor(0, 1).m_HitBoxSize);
	}

	[Fact]
	public void WWWRedirectFollowsTheLocationHeaderAndCallsBackWithTheFinalPage()
	{
		// Binding to port 0 lets the OS pick a free port. The listener is stopped at once so that
		// HttpListener can claim that port.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		string root = "http://127.0.0.1:" + port + "/";
		using (HttpListener server = new HttpListener())
		{
			server.Prefixes.Add(root);
			server.Start();
			server.BeginGetContext(Serve, server);

			List<WWW> answers = new List<WWW>();
			WWWRedirect.requestURL(root + "start", answers.Add);
			WWWRedirect.requestURL(root + "start", answers.Add);
			RunUntilServed(() => answers.Count == 2);

			Assert.Equal("final page", answers[0].text);
			// Two requests for the same address are expected to hand both callbacks the very same
			// WWW object.
			Assert.Same(answers[0], answers[1]);

			// a location given as a path is taken against the address that gave it
			WWWRedirect.requestURL(root + "made", answers.Add);
			RunUntilServed(() => answers.Count == 3);
			Assert.Equal("final page", answers[2].text);
		}
	}

	static void Serve(IAsyncResult result)
	{
		HttpListener server = (HttpListener)result.AsyncState;
		HttpListenerContext context;
		// Once the using block disposes the listener, EndGetContext throws, and returning here
		// ends the accept loop.
		try { context = server.EndGetContext(result); }
		catch (Exception) { return; }
		// Accepting the next request is queued before this one is answered, so later requests are
		// not missed.
		server.BeginGetContext(Serve, server);
		if (context.Request.Url.AbsolutePath == "/start" || context.Request.Url.AbsolutePath == "/made")
		{
			// Both paths redirect to the relative "/final", /made with status 201 and /start with
			// 302. Any other path gets the final page body.
			context.Response.StatusCode = context.Request.Url.AbsolutePath == "/made" ? 201 : 302;
			context.Response.RedirectLocation = "/final";
			context.Response.Close();
			return;
		}
		byte[] body = Encoding.UTF8.GetBytes("final page");
		context.Response.OutputStream.Write(body, 0, body.Length);
		context.Response.Close();
	}
}
