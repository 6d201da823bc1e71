// The Player's `native …` command: the native AR SDK stand-in delivers a callback, as the device would.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using VELDERA;

namespace Player
{
    /// <summary>
    /// Turns the arguments of a native command into NativeDevice deliveries, which arrive as device
    /// callbacks, and returns a short label or the device's current state.
    /// </summary>
    public static class NativeCommands
    {
        public const string Usage = "native recognize [16 floats] | image PATH | status NAME true|false | sensor N | tracking N | gesture N | gesturefail | hand x1 y1 x2 y2 ... | state";

        /// <summary>
        /// The invariant culture keeps the dot as the decimal separator whatever the locale; a
        /// malformed number throws FormatException.
        /// </summary>
        static float[] Floats(IEnumerable<string> args) { return args.Select(a => float.Parse(a, CultureInfo.InvariantCulture)).ToArray(); }

        public static string Run(List<string> args)
        {
            if (args.Count == 0) return Usage;
            switch (args[0])
            {
                case "recognize":
                    // Without a pose, the map sits where the camera is: Root takes the camera's pose.
                    float[] pose = args.Count > 1 ? Floats(args.Skip(1)) : new float[] { 1, 0, 0, 0, 0, -1, 0, 0, 0, 0, -1, 0, 0, 0, 0, 1 };
                    NativeDevice.DeliverRecognition(pose);
                    return "recognition result";
                // image, status, sensor, tracking and gesture read args[1]; if that argument is
                // missing, the index throws, and Runner.Execute reports it as an error.
                case "image": NativeDevice.DeliverImagePath(args[1]); return "image path";
                // A missing third argument counts as true; otherwise bool.Parse accepts only true
                // or false, ignoring case.
                case "status": NativeDevice.DeliverStatus(args[1], args.Count < 3 || bool.Parse(args[2])); return "status";
                case "sensor": NativeDevice.DeliverSensor(args[1]); return "sensor";
                case "tracking": NativeDevice.DeliverTrackingFailReason(int.Parse(args[1])); return "tracking reason";
                case "gesture": NativeDevice.DeliverPoseDetectSuccess(args[1]); return "gesture";
                case "gesturefail": NativeDevice.DeliverPoseDetectFail(); return "gesture fail";
                case "hand": NativeDevice.DeliverPose(Floats(args.Skip(1))); return "hand pose";
                case "state":
                    return string.Format("url={0} map={1} token={2} recognising={3} recording={4}", NativeDevice.Url, NativeDevice.MapId, NativeDevice.Token, NativeDevice.Recognising, NativeDevice.Recording);
                // An unknown subcommand throws, with the usage text as the message.
                default: throw new ArgumentException(Usage);
            }
        }
    }
}
