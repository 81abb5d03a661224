/*
 * Component holding an Image reference and a list of intro text entries, each with its own
 * duration.
 */
using FullInspector;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Crossing.Levels.Goals
{
    public class Dispatcher : BaseBehavior
    {
        [InspectorCategory("Setup")]
        public Image DispatcherImage;

        [InspectorCategory("Intro")]
        public List<DispatcherText> IntroTexts = new List<DispatcherText>();
    }
}
