using System;
using System.Text;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The PvP server protocol (HttpMeta): JSON, then Base64, then HttpManager's character swap.</summary>
    public class HttpProtocolTests : GameTest
    {
        [Fact]
        public void ARequestReadsBackThroughTheProtocolAndAMissingFieldIsAServerError()
        {
            // HttpManager's Awake builds the character maps of the encoding.
            new GameObject("HttpManager").AddComponent<HttpManager>();

            HttpMeta request = new HttpMeta("settle", false);
            request.addParam("scores", "-42");
            request.addParam("token", "a+b/c=\u00c4\u00d6 \u540d");
            string wire = request.encode();

            // The swapped characters keep the request from reading as plain Base64 JSON.
            string naive = null;
            try { naive = Encoding.UTF8.GetString(Convert.FromBase64String(wire)); } catch (FormatException) { }
            Assert.True(naive == null || !naive.Contains("settle"));

            HttpMeta received = new HttpMeta(wire, true);
            Assert.Equal("settle", received.OP);
            Assert.Equal(-42, received.getInt("scores"));
            Assert.Equal("a+b/c=\u00c4\u00d6 \u540d", received.getString("token"));
            Assert.False(received.isError());

            Assert.Equal(0, received.getInt("power"));
            Assert.Equal(HttpManager.HttpError.server_error, received.Error);
        }
    }
}
