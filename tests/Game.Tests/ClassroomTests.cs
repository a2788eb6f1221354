using System.Net.Http;
using System.Text;
using System.Text.Json;
using Xunit;

namespace Game.Tests
{
    public class ClassroomTests
    {
        [Fact]
        public void TheClassroomScreenIsPairedByScanningItsQrCodeWithATeachersPhone()
        {
            using Player.GameServerProcess server = new Player.GameServerProcess(Player.GameServerProcess.FreePort());
            using PlayerRun run = new PlayerRun(serverUrl: server.Url, configSet: "Classroom Production");
            Assert.StartsWith("== scene: Classroom", run.Screen());
            run.Do("click ClassroomModeCommonUIObjectManager.OnPairAccountBtnClick");

            using HttpClient client = new HttpClient();
            string code = null;
            for (int i = 0; i < 100 && code == null; i++)
            {
                run.Do("sec 0.2").Screen();
                JsonElement codes = JsonDocument.Parse(client.GetStringAsync(server.Url + "/control/results").Result).RootElement.GetProperty("qrCodes");
                if (codes.GetArrayLength() > 0) code = codes[0].GetString();
            }
            Assert.NotNull(code);
            string login = client.PostAsync(server.Url + "/api/user/login", new FormUrlEncodedContent(new[] {
                new System.Collections.Generic.KeyValuePair<string, string>("username", "teacher"),
                new System.Collections.Generic.KeyValuePair<string, string>("password", "teacher123") })).Result.Content.ReadAsStringAsync().Result;
            string token = JsonDocument.Parse(login).RootElement.GetProperty("result").GetProperty("userToken").GetString();
            client.PostAsync(server.Url + "/api/classroom/auth/scanCode", new StringContent(
                JsonSerializer.Serialize(new { content = code, token = token }), Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();

            string screen = run.WaitFor("buttonDisplayNameText: Tom Teacher");
            Assert.Contains("ClassroomModeCommonUIObjectManager/buttonDisplayNameText: Tom Teacher", screen);
        }

        [Fact]
        public void AQrCodeDrawnByTheGameReadsBackToItsText()
        {
            UnityEngine.Texture2D texture = GameManager.GetQRCodeTexture("https://example.invalid/play?qid=42", 256, 256);
            ZXing.Result read = new ZXing.BarcodeReader().Decode(texture.GetPixels32(), 256, 256);
            Assert.Equal("https://example.invalid/play?qid=42", read.Text);
        }
    }
}
