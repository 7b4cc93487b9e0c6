using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using Selvinex.Common;
using Xunit;

namespace Selvinex.Tests
{
    public class CommonTests
    {
        [Fact]
        public void SettingsRoundTripThroughXmlAndRegistry()
        {
            var file = Path.GetTempFileName();
            var settings = new AppSettings();
            settings["Port"] = "TCP Generic 127.0.0.1:5000";
            settings["Language"] = "de";
            settings.SaveToXml(file);

            var loaded = new AppSettings();
            Assert.True(loaded.LoadFromXml(file));
            Assert.Equal("TCP Generic 127.0.0.1:5000", loaded["Port"]);
            Assert.Equal(2, loaded.Count);
            Assert.False(new AppSettings().LoadFromXml(file + ".missing"));

            // A key of this run's own: other runs on the machine share the user's registry.
            var name = @"Software\SelvinexTests-" + Guid.NewGuid().ToString("N");
            using (var key = Registry.CurrentUser.CreateSubKey(name))
            {
                settings.SaveToRegistry(key);
                var fromRegistry = new AppSettings();
                Assert.True(fromRegistry.LoadFromRegistry(key));
                Assert.Equal("de", fromRegistry["Language"]);
            }
            Registry.CurrentUser.DeleteSubKeyTree(name);
            File.Delete(file);
        }

        [Fact]
        public void Aes16MatchesTheStandardVectorAndRoundTripsText()
        {
            var aes = new Aes16(Bytes.FromString("000102030405060708090A0B0C0D0E0F"));
            var cipher = aes.Encrypt(Bytes.FromString("00112233445566778899AABBCCDDEEFF"));
            Assert.Equal("69-C4-E0-D8-6A-7B-04-30-D8-CD-B7-80-70-B4-C5-5A", BitConverter.ToString(cipher));
            Assert.Equal("00112233445566778899AABBCCDDEEFF", BitConverter.ToString(aes.Decrypt(cipher)).Replace("-", ""));

            var text = "Greifer über mehrere Blöcke, 40 Zeichen";
            var base64 = Aes16.EncryptToBase64(text, "secret");
            Assert.Equal(48, Convert.FromBase64String(base64).Length);
            Assert.Equal(text, Aes16.DecryptFromBase64(base64, "secret"));
            Assert.Throws<ArgumentOutOfRangeException>(() => aes.Encrypt(new byte[15]));
        }

        enum Gripper
        {
            [Localizer("Open", "Offen")] Open,
            Closed,
        }

        class Target : ILocalizable
        {
            public List<string> Texts = [];
            public void OnCultureChange() => Texts.Add(Localizer.GetString(Localizer.TEXT_BUTTON_CANCEL));
        }

        [Fact]
        public void LocalizerFollowsTheCultureAndTellsItsListeners()
        {
            var before = Localizer.Culture;
            var target = new Target();
            try
            {
                Localizer.Culture = CultureInfo.GetCultureInfo("en-US");
                Localizer.SubscribeCultureChange(target, true);
                Assert.Equal("Open", Gripper.Open.GetString());
                Assert.Equal("Closed", Gripper.Closed.GetString());
                Assert.Equal("Step 2 of 3", Localizer.TEXT_LABEL_STEP_OF.GetString(2, 3));

                Localizer.Culture = CultureInfo.GetCultureInfo("en-GB");
                Localizer.Culture = CultureInfo.GetCultureInfo("de-DE");
                Assert.Equal("Offen", Gripper.Open.GetString());
                Assert.Equal("Open", Gripper.Open.GetEnglishString());
                Assert.Equal("Ja", Localizer.GetBooleanString(true));
                Assert.Equal(new[] { "Cancel", "Abbrechen" }, target.Texts);
                Assert.Equal("Offen", new NamedValue<int>(1, "open", "Open", "Offen", "").Name);
                Assert.Equal("open", new NamedValue<int>(1, "open").Name);
            }
            finally
            {
                Localizer.UnsubscribeCultureChange(target);
                Localizer.Culture = before;
            }
        }

        class CountingTask(IListener listener, bool fail) : TaskThread(listener)
        {
            protected override void ExecuteTask()
            {
                Progress(50);
                Warning(new WarningInfo("low voltage"));
                if (fail) throw new InvalidOperationException("broken");
                Idle(60000);
            }
        }

        class Listener : IListener
        {
            public readonly List<TimeEvent> Events = [];
            public void OnEvent(TimeEvent e) { lock (Events) Events.Add(e); }
        }

        [Fact]
        public void TaskThreadReportsToItsListenerAndStopsWhenTerminated()
        {
            var listener = new Listener();
            var task = new CountingTask(listener, false);
            task.Launch();
            Assert.True(SpinWait.SpinUntil(() => task.Running && listener.Events.Count >= 3, 10000));
            var started = DateTime.Now;
            task.Terminate(5000);
            Assert.True((DateTime.Now - started).TotalSeconds < 5);
            Assert.False(task.Running);
            Assert.IsType<TaskThread.StartEvent>(listener.Events[0]);
            Assert.Equal(50, Assert.IsType<TaskThread.ProgressEvent>(listener.Events[1]).Progress);
            Assert.Equal("low voltage", Assert.IsType<TaskThread.WarningEvent>(listener.Events[2]).Warning.Message);
            Assert.IsType<TaskThread.FinishEvent>(listener.Events[3]);

            var failing = new Listener();
            var broken = new CountingTask(failing, true);
            broken.Launch();
            broken.Terminate(5000);
            Assert.Equal("broken", Assert.IsType<TaskThread.FailEvent>(failing.Events[failing.Events.Count - 1]).Fault.Message);
        }

        [Fact]
        public void TraceGoesToTheFile()
        {
            var file = Path.GetTempFileName();
            var logger = new DebugLogger("Gripper");
            using (var writer = new DebugLoggerWriter(file))
            {
                System.Diagnostics.Trace.Listeners.Add(writer);
                logger.Info("connected", 5);
                logger.ErrorIf(false, "hidden");
                try
                {
                    try { throw new InvalidOperationException("inner"); }
                    catch (Exception e) { throw new Exception("outer", e); }
                }
                catch (Exception e) { logger.Exception(e); }
                System.Diagnostics.Trace.Listeners.Remove(writer);
                writer.Flush();
            }
            var lines = File.ReadAllLines(file);
            File.Delete(file);
            var category = "Gripper " + logger.Identifier;
            Assert.All(lines, line => Assert.Matches(@"^\d\d:\d\d:\d\d\.\d{3}\t" + category + "\t.", line));
            Assert.EndsWith("\tconnected 5", lines[0]);
            Assert.EndsWith("\tInvalidOperationException inner", lines[1]);
            Assert.Contains("TraceGoesToTheFile", lines[2]);
            Assert.DoesNotContain(lines, line => line.Contains("hidden"));
        }

        [Fact]
        public void RulesTheJobsRestOn()
        {
            // Files that Save writes end in CR LF, so Split gives an empty last piece.
            var data = Bytes.FromString("01-02-0D-0A-03-0D-0A");
            Assert.Equal(data, Bytes.FromString("01020D0A030D0A"));
            var pieces = new List<byte[]>(Bytes.Split(data, new byte[] { 0x0D, 0x0A }, false));
            Assert.Equal(3, pieces.Count);
            Assert.Empty(pieces[2]);
            Assert.Equal(new byte[] { 1, 2, 9 }, Bytes.Combine(new byte[] { 1, 2 }, null, new byte[] { 9 }));
            Assert.Equal(new byte[] { 3, 0x0A }, data.Extract(3, 2, true));
            Assert.Equal(5, Bytes.Search(data, new byte[] { 0x0D, 0x0A }, 3, 4));
            Assert.Equal(-1, Bytes.Search(data, new byte[] { 0x0D, 0x0A }, 3, 3));
            Assert.False(Bytes.Identical(null, data));
            Assert.Equal(0x4B37, Bytes.Crc16(System.Text.Encoding.ASCII.GetBytes("123456789")));

            Assert.False(Utils.IsInRange((byte)16, 0, true, 16, false));
            Assert.False(Utils.IsValidDate(2023, 2, 29));
            Assert.Equal(7.5, "2 * (3 + 0.75)".ComputeExpression());
            Assert.False(Utils.TryParseEndpoint("127.0.0.1", out _));
            Assert.Equal(new[] { "TCP", "Generic", "x" }, "TCP  Generic x ".GetWords());
            Assert.True(new NumericalCondition("x", NumericalConditionComparisonType.GreaterOrEqual, 3, 10).Match(3));
            Assert.False(new NumericalCondition("x", NumericalConditionComparisonType.Equal).Match(0));
        }
    }
}
