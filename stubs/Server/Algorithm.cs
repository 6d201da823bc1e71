// Stand-in for the app's localisation algorithm server. A localisation algorithm can't be had here, so this is a plain stand-in.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;

namespace Server
{
    /// <summary>
    /// Answers POST {algorithmUrl}/api/loc and POST {algorithmUrl} with a form holding "pic" (the Base64
    /// camera frame, required but not looked at), and optionally "Des" ("x y", the destination in map
    /// pixels) and "StartPos" ("x y"). The reply is {"start":[x,y],"rotation":r,"route":[[x,y],...]}:
    /// start is StartPos when given, else where the last answer left the user (at first the data file's
    /// algorithm.start); the route is a straight line toward Des in algorithm.steps equal steps, ending at
    /// Des (or at the data file's algorithm.destination without Des).
    /// </summary>
    public static class Algorithm
    {
        public static async Task Locate(HttpContext context, ServerState state)
        {
            IFormCollection form = context.Request.HasFormContentType ? await context.Request.ReadFormAsync() : null;
            string pic = form?["pic"].ToString();
            if (string.IsNullOrEmpty(pic))
            {
                context.Response.StatusCode = 400;
                await context.Response.WriteAsync("missing pic");
                return;
            }
            double[] des = ParsePoint(form["Des"].ToString()) ?? state.Data.algorithm.destination.Take(2).ToArray();
            double[] startPos = ParsePoint(form["StartPos"].ToString());

            LocationReply reply = new LocationReply { rotation = state.Data.algorithm.rotation, route = new List<List<double>>() };
            lock (state.Sync)
            {
                double[] start = startPos ?? state.LastPosition;
                reply.start = new List<double> { start[0], start[1] };
                int steps = Math.Max(1, state.Data.algorithm.steps);
                for (int i = 1; i <= steps; i++)
                {
                    double t = (double)i / steps;
                    reply.route.Add(new List<double> { Math.Round(start[0] + (des[0] - start[0]) * t, 2), Math.Round(start[1] + (des[1] - start[1]) * t, 2) });
                }
                state.LastPosition = start;
            }
            context.Response.ContentType = "application/json; charset=utf-8";
            await context.Response.WriteAsync(JsonConvert.SerializeObject(reply, new JsonSerializerSettings { FloatFormatHandling = FloatFormatHandling.DefaultValue }));
        }

        /// <summary>"x y" in map pixels (a ',' decimal separator is taken too); null when absent or bad.</summary>
        static double[] ParsePoint(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return null;
            string[] parts = text.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 2) return null;
            if (!double.TryParse(parts[0].Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out double x)) return null;
            if (!double.TryParse(parts[1].Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out double y)) return null;
            return new[] { x, y };
        }
    }
}
