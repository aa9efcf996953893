using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Decoders;
using DirectSound;
using Xunit;
using ВидеоКлиент;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Логика;

namespace Tests
{
    /// <summary>
    /// Live sound: the client started as its program starts it, the video server stand-in's microphone
    /// played from its context menu, and its decoded PCM reaching SoundHelpers' sound output (sound.Sound's device buffer).
    /// </summary>
    [Collection("packetConsts")]
    public class SoundTests
    {
        static object Поле(object o, string имя) =>
            o.GetType().GetField(имя, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);

        /// <summary>The device buffer under the client's output: SoundManager → SoundWrapper → sound.Sound → SoundImp.</summary>
        internal static unsafe DirectSoundBuffer Устройство(Сервер сервер)
        {
            var sound = (sound.Sound)Поле(Поле(сервер.СистемныеОбъекты.SoundManager, "звук"), "_sound");
            // sound.Sound holds its engine by a pointer field: read it as an address
            var чтение = new DynamicMethod("imp", typeof(IntPtr), new[] { typeof(sound.Sound) }, typeof(sound.Sound), true);
            var il = чтение.GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldfld, typeof(sound.Sound).GetField("imp", BindingFlags.Instance | BindingFlags.NonPublic));
            il.Emit(OpCodes.Conv_I);
            il.Emit(OpCodes.Ret);
            var imp = (IntPtr)чтение.Invoke(null, new object[] { sound });
            if (imp == IntPtr.Zero)
                return null;
            var handle = (IntPtr)typeof(SoundHelpers.SoundImp).GetField("buffer", BindingFlags.Instance | BindingFlags.NonPublic)
                .GetValue(*(SoundHelpers.SoundImp*)imp);
            return (DirectSoundBuffer)GCHandle.FromIntPtr(handle).Target;
        }

        [Fact]
        public void AMicrophonePlayedFromItsMenuReachesTheSoundOutputAsPcm()
        {
            ClientStartTests.СКлиентом("secret", (форма, адрес) =>
            {
                var сервер = ClientStartTests.Готовый(форма);
                var звук = сервер.Аудиоустройства.OfType<IАудиоустройство>().First();
                var команда = звук.ПолучитьКомандыДляКонтекстногоМеню().Single(к => к.название == "Добавить звук в вид");
                команда.handler(new ReadOnlyCollection<IОбъектВДереве>(new IОбъектВДереве[] { звук }), new CancelEventArgs());

                // one packet of the microphone: 200 ms of G.711 u-law at 8 kHz, 3200 bytes of 16-bit PCM
                DirectSoundBuffer устройство = null;
                Assert.True(ClientStartTests.ЖдатьПока(() => (устройство = Устройство(сервер)) != null && устройство.Written >= 3200),
                    "no decoded sound reached the sound output");
                var pcm = new MemoryStream();
                new G711_G72x_Decoder(G711_G72x_Decoder.BitStream._64kbps, null)
                    .decode(new MemoryStream(VideoServer.Картинка.Звук(0, 1600)), pcm);
                Assert.Equal(pcm.ToArray(), устройство.Memory.Take(3200).ToArray());
                Assert.Same(звук, сервер.СистемныеОбъекты.SoundManager.ЗвукВВиде);
            });
        }
    }
}
