// Stand-in for the cross-promotion service: it reads the game's encrypted requests and answers an encrypted promotion and its image.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;
using UnityEngine;

namespace StandIn
{
    public class PromotionServer
    {
        public const string Host = "promo-service.example";

        public class Promotion
        {
            public string appName;
            public string appUrl;
            public string appBundleId;
            public int version;
            public Texture2D image;
        }

        // What a request carried, once decrypted.
        public class Visit
        {
            public string udid;
            public string os;
            public string bundleId;
            public int sessionId;
            public string advertisingID;
            public string type;
            public string appBundleId;
        }

        static readonly JsonSerializerOptions fields = new JsonSerializerOptions { IncludeFields = true };

        public Promotion Current;
        public bool Down;
        public int ImageDownloads;
        public readonly List<Visit> Requests = new List<Visit>();
        public readonly List<Visit> Actions = new List<Visit>();

        // Serves the promotion (or nothing to promote, when null) at the service's host until the engine resets.
        public PromotionServer(Promotion current)
        {
            Current = current;
            WebHost.Register(Host, Answer);
        }

        public string ImageUrl => "http://" + Host + "/images/" + Current.appBundleId + ".png";

        WebResponse Answer(WebRequest request)
        {
            if (Down) return new WebResponse(503, new byte[0]);
            if (request.Method == "GET")
            {
                if (Current == null || request.Url != ImageUrl) return new WebResponse(404, new byte[0]);
                ImageDownloads++;
                return new WebResponse(200, Current.image.EncodeToPNG());
            }
            Visit visit;
            try
            {
                string data = JsonDocument.Parse(request.Body).RootElement.GetProperty("data").GetString();
                visit = JsonSerializer.Deserialize<Visit>(Security.DecryptStringAES(data), fields);
            }
            catch (Exception)
            {
                return new WebResponse(400, new byte[0]);
            }
            if (request.Path == "/api/action")
            {
                Actions.Add(visit);
                return new WebResponse(200, new byte[0]);
            }
            if (request.Path != "/api/ads") return new WebResponse(404, new byte[0]);
            Requests.Add(visit);
            if (Current == null) return new WebResponse(200, new byte[0]);
            string promotion = JsonSerializer.Serialize(new Dictionary<string, object>
            {
                ["imageUrl"] = ImageUrl,
                ["appName"] = Current.appName,
                ["appUrl"] = Current.appUrl,
                ["appBundleId"] = Current.appBundleId,
                ["version"] = Current.version
            });
            string answer = JsonSerializer.Serialize(new Dictionary<string, string> { ["data"] = Security.EncryptStringAES(promotion) });
            return new WebResponse(200, Encoding.UTF8.GetBytes(answer));
        }
    }
}
