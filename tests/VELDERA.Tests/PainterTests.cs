/*
 * Drives the PainterApp scene through the runner with scripted drags, slides, toggles and clicks,
 * then reads the LineRenderer children under Root/Root_Line to see what each stroke recorded. The
 * first test draws two strokes with different colour, alpha and width settings, saves them with
 * the save button and reads the JSON file back. It then resets the engine loop and reopens the
 * scene to check that the same strokes are rebuilt. The second test pushes and pops the painter
 * panel through PanelManager, watching the Reporter component's enabled flag and which panels are
 * shown.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UIFramework;
using UnityEngine;
using Xunit;

namespace VELDERA.Tests
{
    public class PainterTests : TestPlayer
    {
        /// <summary>
        /// The array follows hierarchy order under Root/Root_Line, and the tests take index 0 as
        /// the first stroke drawn.
        /// </summary>
        static LineRenderer[] Strokes() { return Find("Root/Root_Line").GetComponentsInChildren<LineRenderer>(); }

        static Vector3[] Points(LineRenderer line)
        {
            // GetPositions fills an array the caller sizes, so the size comes from positionCount
            // first; a line with no positions gives an empty array.
            Vector3[] points = new Vector3[line.positionCount];
            line.GetPositions(points);
            return points;
        }

        [Fact]
        public void DrawnStrokesAreSavedAndReplayed()
        {
            runner.Open("PainterApp");
            // A faded auto tip lies over the end of the second stroke and takes no touches.
            TipPanel_Text.Instance.TipCreate_Text_auto("tip");
            // Waiting 2.1 seconds lets the tip reach the faded state the comment above relies on
            // before any stroke crosses it.
            runner.Wait(2.1f);
            // Four steps give four points with the start left out: from (300, 900) to (700, 1100)
            // each step adds (100, 50), giving (400, 950) up to (700, 1100), which the expected
            // array below rebuilds.
            runner.Execute("drag 300 900 700 1100 4");
            // The saved hue is 1 minus this slider value, so 0.25 becomes hue 0.75, and hue 0.75
            // at full saturation and value is (0.5, 0, 1), the second stroke's colour.
            runner.Execute("slide Canvas/PainterPanel/SelectPanel/ColorPanel/Slider_ColorSelect 0.25");
            runner.Execute("slide Canvas/PainterPanel/SelectPanel/ColorPanel/Slider_Alpha 0.5");
            runner.Execute("toggle Canvas/PainterPanel/Select/Toggle_Width on");
            runner.Execute("toggle Canvas/PainterPanel/SelectPanel/WidthPanel/Width_3 on");
            runner.Execute("drag 300 500 300 1300 4");
            runner.Execute("drag 940 1820 500 1000 4");   // starts on Button_save: no stroke

            LineRenderer[] drawn = Strokes();
            Assert.Equal(2, drawn.Length);
            Camera cam = Camera.main;
            // Each expected point is the screen point turned into world space at depth 15, and the
            // second stroke's z check relies on that same depth.
            Vector3[] expected = Enumerable.Range(1, 4).Select(i => cam.ScreenToWorldPoint(new Vector3(300 + 100 * i, 900 + 50 * i, 15))).ToArray();
            Assert.Equal(expected, Points(drawn[0]));
            Assert.Equal(4, drawn[1].positionCount);
            Assert.All(Points(drawn[1]), p => Assert.Equal(15f, p.z, 4));
            // The first stroke uses the starting settings: hue 1, which is red, full alpha and
            // width 0.1.
            Assert.Equal(new Color(1, 0, 0, 1), drawn[0].startColor);
            Assert.Equal(0.1f, drawn[0].startWidth);
            Assert.Equal(new Color(0.5f, 0, 1, 0.5f), drawn[1].startColor);
            Assert.Equal(1f, drawn[1].startWidth);

            runner.Execute("click Canvas/PainterPanel/Button_save");
            string file = Path.Combine(Application.persistentDataPath, "painterData.json");
            LineRendersData saved = JsonConvert.DeserializeObject<LineRendersData>(File.ReadAllText(file));
            Assert.Equal(new[] { 1f, 0.75f }, saved.datas.Select(d => d.colorH));
            Assert.Equal(new[] { 1f, 0.5f }, saved.datas.Select(d => d.alpha));

            // Resetting before reopening starts a new run, so the strokes found afterwards have to
            // be rebuilt from the saved file.
            EngineLoop.Reset();
            runner.Open("PainterApp");
            LineRenderer[] replayed = Strokes();
            Assert.Equal(2, replayed.Length);
            for (int i = 0; i < 2; i++)
            {
                Assert.Equal(Points(drawn[i]), Points(replayed[i]));
                Assert.Equal(drawn[i].startColor, replayed[i].startColor);
                Assert.Equal(drawn[i].startWidth, replayed[i].startWidth);
            }
        }

        [Fact]
        public void EnteringThePainterMutesTheReporterAndLeavingHidesIt()
        {
            runner.Open("PanelApp");
            PanelManager.Instance.Push(MainPanelType.PainterPanel);
            runner.Frames(1);
            Assert.True(Shown("Canvas/PainterPanel"));
            Assert.False(Get<Reporter>("Reporter").enabled);

            // Popping the painter returns to LoginPanel, where PanelApp opens, and turns the
            // Reporter back on.
            PanelManager.Instance.Pop();
            Assert.False(Shown("Canvas/PainterPanel"));
            Assert.True(Get<Reporter>("Reporter").enabled);
            Assert.True(Shown("Canvas/LoginPanel"));
        }
    }
}
