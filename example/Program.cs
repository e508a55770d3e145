/*
 * Reads commands from standard input until it ends and applies each to Input or the scene. After
 * each wait it prints one line giving time, pose, flat speed, ground contact, gauge, sway and rope
 * tip offset. A malformed line is echoed as unknown. Invariant culture makes numbers parse and
 * print with a dot.
 */
using System;
using System.Globalization;
using UnityEngine;

// Does the host's part: builds the scene, feeds typed commands to Input and runs the loop.
CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
var scene = new CarScene();
string line;
while ((line = Console.ReadLine()) != null)
{
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    // number says whether the last word parses; cases demand it along with an exact word count, so
    // "wait soon" falls to default.
    var number = float.TryParse(words.Length > 0 ? words[^1] : "", out var value);
    switch (words.Length > 0 ? words[0] : "")
    {
        case "axis" when words.Length == 3 && words[1] is "Horizontal" or "Vertical" && number:
            // Out-of-range values are clamped: "axis Vertical 2" holds 1.
            Input.SetAxis(words[1], Math.Clamp(value, -1, 1));
            break;
        case "down" or "up" when words.Length == 2 && words[1] is "Special1" or "Special2" or "LeftControl":
            Input.Hold(words[1], words[0] == "down");
            break;
        case "wait" when words.Length == 2 && number:
            scene.Wait(value);
            var position = scene.Car.transform.position;
            var tip = scene.RopePoints[^1].position - scene.RopeRoot.position;
            Console.WriteLine($"t={Time.time:F2} pos=({position.x:F2}, {position.y:F2}, {position.z:F2}) speed={scene.FlatSpeed:F2}"
                + $" heading={scene.Car.transform.eulerAngles.y:F0} grounded={scene.Car.Grounded} gauge={scene.Gauge.value:F2}"
                + $" sway={scene.AntennaSway:F2} tip=({tip.x:F2}, {tip.y:F2}, {tip.z:F2})");
            break;
        case "hit" when words.Length == 2 && int.TryParse(words[1], out var layer):
            scene.Hit(layer);
            break;
        case "honk" when words.Length == 1:
            scene.Audio.PlayHonk();
            break;
        default:
            Console.WriteLine($"unknown command: {line}");
            break;
    }
}
// The car leaves the scene, so its motor stops.
UnityEngine.Object.Destroy(scene.Root);
