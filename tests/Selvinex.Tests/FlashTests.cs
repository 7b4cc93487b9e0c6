using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Selvinex.Common;
using Selvinex.Flash;
using Selvinex.IO;
using Xunit;

namespace Selvinex.Tests
{
    public class FlashTests
    {
        /// <summary>Runs stubs/bootloader.py on a free loopback port for one test.</summary>
        sealed class Bootloader : IDisposable
        {
            readonly Process process;
            public TcpPort Port { get; }

            public Bootloader()
            {
                var root = AppDomain.CurrentDomain.BaseDirectory;
                while (!Directory.Exists(Path.Combine(root, "stubs"))) root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
                process = Process.Start(new ProcessStartInfo("python3", $"\"{Path.Combine(root, "stubs", "bootloader.py")}\" --port 0")
                {
                    UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true
                });
                Port = new TcpPort(new IPEndPoint(IPAddress.Loopback, int.Parse(process.StandardOutput.ReadLine().Split(' ')[1])));
                Port.Open();
            }

            public void Dispose()
            {
                Port.Close();
                process.StandardInput.Close();
                if (!process.WaitForExit(3000)) process.Kill();
                process.Dispose();
            }
        }

        /// <summary>A TI COFF file with one section at a word address and the target named in its string table.</summary>
        static byte[] Coff(string target, uint address, byte[] data)
        {
            var strings = Encoding.ASCII.GetBytes(target + "\0");
            var stream = new MemoryStream();
            var w = new BinaryWriter(stream);
            w.Write((ushort)0xC2); w.Write((ushort)1); w.Write(0); w.Write(0x62 + data.Length); w.Write(0);
            w.Write((ushort)0x1C); w.Write((ushort)0); w.Write((ushort)0x9D);
            w.Write((ushort)0x108); w.Write((ushort)0); w.Write(data.Length / 2); w.Write(0); w.Write(0); w.Write(address); w.Write(address); w.Write(0);
            w.Write(Encoding.ASCII.GetBytes(".text\0\0\0")); w.Write(address); w.Write(address); w.Write(data.Length / 2); w.Write(0x62);
            w.Write(0); w.Write(0); w.Write(0); w.Write(0); w.Write(0x20); w.Write((ushort)0); w.Write((ushort)0);
            w.Write(data); w.Write(4 + strings.Length); w.Write(strings);
            return stream.ToArray();
        }

        /// <summary>Writes a build info block (version 1.2, build 3, revision 4) between its signs at offset.</summary>
        static void PutBuildInfo(byte[] image, int offset, string type)
        {
            Encoding.ASCII.GetBytes(FirmwareBuildInfo.START_SIGN).CopyTo(image, offset);
            offset += 4;
            Array.Clear(image, offset, FirmwareBuildInfo.DATA_LENGTH);
            for (uint i = 1; i <= 4; i++) BitConverter.GetBytes(i).CopyTo(image, offset + 4 + 4 * (int)i);
            var t = Encoding.ASCII.GetBytes(type.PadRight(4));
            image[offset + 30] = t[0]; image[offset + 31] = t[1]; image[offset + 28] = t[2]; image[offset + 29] = t[3];
            Encoding.ASCII.GetBytes("Dec 18 2026").CopyTo(image, offset + 52);
            Encoding.ASCII.GetBytes(FirmwareBuildInfo.END_SIGN).CopyTo(image, offset + FirmwareBuildInfo.DATA_LENGTH);
        }

        const int INFO = 0x3C100;   // image offset of the info view: sector A of a raw F281X image

        /// <summary>A raw F281X flash image holding an info view with the identifier and protocol version.</summary>
        static byte[] RawImage(string identifier, ushort protocol, int at = INFO)
        {
            var image = Enumerable.Repeat((byte)0xFF, 0x40000).ToArray();
            Encoding.ASCII.GetBytes(InfoView.START_SIGN).CopyTo(image, at);
            int o = at + InfoView.START_SIGN.Length;
            Array.Clear(image, o, InfoView.DATA_LENGTH);
            BitConverter.GetBytes((ushort)0x0105).CopyTo(image, o + 2);
            BitConverter.GetBytes(protocol).CopyTo(image, o + 4);
            var id = Encoding.ASCII.GetBytes(identifier.PadRight(4));
            image[o + 152] = id[0]; image[o + 153] = id[1]; image[o + 150] = id[2]; image[o + 151] = id[3];
            PutBuildInfo(image, 0x100, "PTA");
            return image;
        }

        static InfoView Info(byte[] image)
        {
            Assert.True(new TiFirmware(image).FindLegacyInfo(out var info));
            return info;
        }

        static byte[] Payload(int length)
        {
            var data = new byte[length];
            new Random(7).NextBytes(data);
            PutBuildInfo(data, 0, "PTA");
            return data;
        }

        [Fact]
        public void FirmwareFileIsErasedProgrammedAndReadBack()
        {
            var file = Path.GetTempFileName();
            File.WriteAllBytes(file, Coff("TMS320C2812", 0x3F4000, Payload(1200)));
            var firmware = new TiFirmware(file);
            File.Delete(file);
            Assert.Equal("B", firmware.SectorList);

            using (var bootloader = new Bootloader())
            {
                var flash = new FlowFlash(bootloader.Port);
                Assert.True(flash.GetCpuType(out ushort cpu, out _).HasFlag(FlashProtocolCommandResult.RequestSuccess));
                Assert.Equal(firmware.Processor.Type, new TiProcessor(cpu).Type);
                Assert.True(flash.Erase(firmware.SectorMask).HasFlag(FlashProtocolCommandResult.FlashSuccess));

                ushort block = 0;
                foreach (var section in firmware.Sections)
                    Assert.True(flash.Program((uint)section.Address, firmware.Data, section.Offset, section.Length, ref block).HasFlag(FlashProtocolCommandResult.FlashSuccess));
                Assert.Equal(3, block);

                var s = firmware.Sections[0];
                Assert.True(flash.GetMemory((uint)s.Address, (ushort)(s.Length / 2), out var data).HasFlag(FlashProtocolCommandResult.RequestSuccess));
                Assert.Equal(firmware.Data.Extract(s.Offset, s.Length), data);
                Assert.True(flash.GetBuildAddress(out uint build).HasFlag(FlashProtocolCommandResult.RequestSuccess));
                Assert.Equal(0x3F4000u, build);
            }
        }

        [Fact]
        public void ProgrammingUnerasedFlashFailsUntilTheSectorIsErased()
        {
            var data = Payload(600);
            using (var bootloader = new Bootloader())
            {
                var flash = new FlowFlash(bootloader.Port);
                ushort block = 0;
                Assert.True(flash.Program(0x3F6000, data, 0, data.Length, ref block).HasFlag(FlashProtocolCommandResult.FlashSuccess));
                Assert.Equal(2, block);

                // the first block meets programmed words, fails five times with resynchronisation and ends the run
                var result = flash.Program(0x3F6000, data.Reverse().ToArray(), 0, data.Length, ref block);
                Assert.Equal(FlashProtocolCommandResult.FeedbackReceipt | FlashProtocolCommandResult.HeaderSuccess | FlashProtocolCommandResult.DataSuccess | FlashProtocolCommandResult.FlashFailure, result);
                Assert.Equal(3, block);

                Assert.Equal(FlashProtocolCommandResult.FeedbackReceipt | FlashProtocolCommandResult.HeaderSuccess | FlashProtocolCommandResult.FlashSuccess, flash.Erase(0x1));
                Assert.True(flash.GetMemory(0x3F6000, 4, out var erased).HasFlag(FlashProtocolCommandResult.RequestSuccess));
                Assert.Equal(Enumerable.Repeat((byte)0xFF, 8), erased);
                Assert.True(flash.Program(0x3F6000, data.Reverse().ToArray(), 0, data.Length, ref block).HasFlag(FlashProtocolCommandResult.FlashSuccess));
            }
        }

        [Fact]
        public void ModuleIdentityAndOtpBuildRecord()
        {
            using (var bootloader = new Bootloader())
            {
                var flash = new FlowFlash(bootloader.Port);
                Assert.True(flash.GetVersionSelvinex(out uint selvinex).HasFlag(FlashProtocolCommandResult.RequestSuccess));
                Assert.True(flash.GetVersionTi(out uint ti).HasFlag(FlashProtocolCommandResult.RequestSuccess));
                Assert.Equal(0x00010002u, selvinex);
                Assert.Equal(0x210u, ti);
                Assert.True(flash.GetCpuCount(out ushort count).HasFlag(FlashProtocolCommandResult.RequestSuccess));
                Assert.Equal(1, count);

                var otp = new OtpArea();
                otp.Initialize(26, 51, 0x0203);
                otp.FlashTimestamp = new DateTime(2026, 12, 18, 11, 30, 5);
                ushort block = 0;
                uint address = FlashProgram.GetOtpAddress(FlashProgramTargetProcessor.F281X);
                Assert.True(flash.Program(address, otp.Data, 0, OtpArea.DATA_LENGTH, ref block).HasFlag(FlashProtocolCommandResult.FlashSuccess));

                Assert.True(flash.GetMemory(TiProcessor.OTP_ADDRESS, OtpArea.DATA_LENGTH / 2, out var data).HasFlag(FlashProtocolCommandResult.RequestSuccess));
                var record = new OtpArea(data);
                Assert.Equal(OtpArea.STRUCTURE_VERSION, record.StructureVersion);
                Assert.Equal(51, record.BuildWeek);
                Assert.Equal(new DateTime(2026, 12, 18, 11, 30, 5), record.FlashTimestamp);
                Assert.Equal($"{Environment.UserName}@{Environment.MachineName}", record.FlashUser);
                Assert.True(flash.GetHardwareId(out ushort id).HasFlag(FlashProtocolCommandResult.RequestSuccess));
                Assert.Equal(0x0203, id);

                // the OTP is written once: neither erase nor a second record changes it
                flash.Erase(0x3FF);
                otp.Initialize(27, 1, 0x0300);
                Assert.False(flash.Program(address, otp.Data, 0, OtpArea.DATA_LENGTH, ref block).HasFlag(FlashProtocolCommandResult.FlashSuccess));
                Assert.True(flash.GetHardwareId(out id).HasFlag(FlashProtocolCommandResult.RequestSuccess));
                Assert.Equal(0x0203, id);
            }
        }

        [Fact]
        public void BootloaderImagesComeFromTheEmbeddedResources()
        {
            // autobaud and transmit (SerialFlash) need a COM port: followed
            foreach (var processor in new[] { TiProcessorType.F281X, TiProcessorType.F28035 })
            {
                var boot = new TiProcessor(processor).CreateBootloader();
                Assert.Equal(34, boot.Length);
                Assert.Equal(0x08AA, BitConverter.ToUInt16(boot, 0));
                Assert.Equal(0x80000000u, BitConverter.ToUInt32(boot, 18));
                Assert.Equal(boot, FlashProgram.CreateBootloader((FlashProgramTargetProcessor)(int)processor));
            }
            Assert.Throws<ErrorInfo>(() => new TiProcessor(TiProcessorType.F28069).CreateBootloader());
        }

        [Fact]
        public void FirmwareImageSettingsAreInspectedAndEditedOffline()
        {
            var firmware = new TiFirmware(RawImage("PTA", 3));
            Assert.Equal(TiProcessorType.F281X, firmware.Processor.Type);
            Assert.Equal(0x3FFu, firmware.SectorMask);
            Assert.Equal("1.2.4.3", firmware.Build.VersionString);
            Assert.Equal("PTA", firmware.Build.SoftwareType);
            Assert.Equal("Dec 18 2026", firmware.Build.CompileDate);

            Assert.True(firmware.FindLegacyInfo(out var info));
            Assert.Equal(0, info.SectorIndex);
            Assert.Equal(0x0105, info.FirmwareVersion);
            Assert.Equal(FlashProgramTargetProcessor.F281x, info.GuessedProcessor);
            var pta = Assert.IsType<PtaSettings>(info.FirmwareParameters);
            pta.ModuleName = "PGX 42";
            pta.OrderNumber = 4711;
            pta.PasswordRoot = "root";
            pta.MaxLogicVoltage = 2600;

            // the edits are in the image: the older parser finds them too
            var program = new FlashProgram(firmware.Data);
            Assert.Equal(FlashProgramTargetProcessor.F281x, program.Processor);
            var edited = (PtaSettings)program.FindInfo().FirmwareParameters;
            Assert.Equal("PGX 42", edited.ModuleName);
            Assert.Equal(4711u, edited.OrderNumber);
            Assert.Equal("root", edited.PasswordRoot);
            Assert.Equal(2600, edited.MaxLogicVoltage);

            var target = Info(RawImage("PTA", 3));
            target.CopySettingsFrom(info);
            Assert.Equal("PGX 42", target.FirmwareParameters.ModuleName);
            Assert.Throws<ErrorInfo>(() => Info(RawImage("PTA", 4)).CopySettingsFrom(info));
        }

        [Fact]
        public void InfoViewInTheUpperHalfOfSectorBGetsSectorB()
        {
            // sector B (0x3F4000, 0x2000 words) fills image bytes 0x38000 to 0x3C000
            var image = RawImage("PTA", 3, 0x3B000);
            Assert.Equal(1, Info(image).SectorIndex);
            Assert.Equal(1, new FlashProgram(image).FindInfo().SectorIndex);
        }

        [Fact]
        public void SixSettingsKeepTheirEncryptedPasswordsAcrossOrderNumberChanges()
        {
            var image = RawImage("PTA", 4);
            var six = Assert.IsType<SixSettings>(Info(image).FirmwareParameters);
            six.PasswordRoot = "geheim";
            six.PasswordFlash = "flash";
            six.OrderNumber = 1234;
            Assert.Equal("geheim", six.PasswordRoot);
            Assert.Equal("flash", six.PasswordFlash);
            Assert.Equal(-1, image.Search(Encoding.ASCII.GetBytes("geheim")));
        }

        [Fact]
        public void BoardTypesPickTheirSettings()
        {
            var eamv = Info(RawImage("VEN", 1));
            Assert.IsType<EamvSettings>(eamv.FirmwareParameters);
            Assert.Equal(FlashProgramTargetProcessor.F28035, eamv.GuessedProcessor);
            eamv.FirmwareParameters.PasswordFlash = "eamv";
            Assert.Equal("eamv", Info(eamv.SourceData).FirmwareParameters.PasswordFlash);

            var ddfi = Assert.IsType<DdfiSettings>(Info(RawImage("DDF", 1)).FirmwareParameters);
            ddfi.LifeSignTime = 500;
            Assert.Equal(500u, ddfi.LifeSignTime);
            Assert.Equal(InfoViewFirmwareType.CanOpen, InfoView.ParseFirmwareType("PG+o"));

            Assert.Throws<ErrorInfo>(() => Info(RawImage("XYZ", 1)));
        }

        [Fact]
        public void BuildInfoSearchStaysInsideItsWindow()
        {
            var data = new byte[600];
            Encoding.ASCII.GetBytes(FirmwareBuildInfo.START_SIGN).CopyTo(data, 150);   // no end sign: rejected
            PutBuildInfo(data, 300, "PTA");
            Assert.False(FirmwareBuildInfo.Find(data, 0, 200, out _));
            Assert.True(FirmwareBuildInfo.Find(data, 0, data.Length, out var info));
            Assert.Equal(304, info.SourceOffset);
        }
    }
}
