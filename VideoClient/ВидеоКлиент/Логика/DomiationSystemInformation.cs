/*
 * Collects diagnostic parameters for display. Get builds an instance and fills its list once. The
 * list holds environment entries (version, ext2fsd service status, OS, processor count, bitness),
 * then video-output and graphics-adapter entries for each video panel diagnostic info. Each
 * Parameter holds a category, a name and a value already converted to text. The list is exposed by
 * enumeration and by ToString, one "Name: Value" line per entry with no category.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Security;
using System.Collections;
using System.Collections.Generic;
using commonUtils;
using Domination.VideoOutput;

namespace ВидеоКлиент.Логика
{
    public class DomiationSystemInformation : IEnumerable<DomiationSystemInformation.Parameter>
    {
        #region private fields
        const string ENV = "Окружение";
        const string VIDEO = "Вывод видео";
        const string GRAPHICS = "Графический адапер";
        List<Parameter> paramsList = new List<Parameter>();
        #endregion
        #region constructor

        /// <summary>
        /// Protected, so instances come only from Get or subclasses.
        /// </summary>
        protected DomiationSystemInformation()
        { }
        #endregion
        #region public
        public static DomiationSystemInformation Get(
            IEnumerable<IVideoPanelDiagnosticInfo> diagnosticInfo
            , VersionInfo version
            )
        {
            DomiationSystemInformation result = new DomiationSystemInformation();
            result.detect(diagnosticInfo, version);
            return result;
        }
        #endregion
        #region private

        private void detect(
            IEnumerable<IVideoPanelDiagnosticInfo> diagnosticInfos, 
            VersionInfo version
            )
        {
            // Typed object so it can hold either a bool or the exception. A failing status check
            // is then shown as its message instead of aborting collection.
            object ext2fsdLoaded;
            try
            {
                // Loaded means the reported status differs from the enum's default value.
                ext2fsdLoaded = (СистемныеСервисы.статусСлужбы("ext2fsd") != default(СистемныйСервисСтатус));
            }
            catch (Exception ex)
            {
                ext2fsdLoaded = ex;
            }
            
            paramsList.Add(new Parameter(ENV, "Версия", version.ToString()));
            paramsList.Add(new Parameter(ENV, "Версия подробно", version.ToLongString()));
            paramsList.Add(new Parameter(ENV, "Драйвер EXT2 загружен", ext2fsdLoaded));
            paramsList.Add(new Parameter(ENV, "Версия ОС", Environment.OSVersion));
            paramsList.Add(new Parameter(ENV, "Число процессоров", Environment.ProcessorCount));
            paramsList.Add(new Parameter(ENV, "ОС 64-bit", Environment.Is64BitOperatingSystem));
            paramsList.Add(new Parameter(ENV, "Программа 64-bit", Environment.Is64BitProcess));
            // Entries repeat for each info under the same names. With two panels, for example,
            // every video and graphics name appears twice and nothing tells them apart.
            foreach (var info in diagnosticInfos)
            {
                paramsList.Add(new Parameter(VIDEO, "SupportYV12", info.SupportYV12));
                paramsList.Add(new Parameter(VIDEO, "Ускорение графики", info.HardwareSettings.SurfacesAllocation));
                paramsList.Add(new Parameter(VIDEO, "MaxTextureSize", info.HardwareSettings.MaxTextureSize));
                paramsList.Add(new Parameter(GRAPHICS, "DeviceId", info.DeviceIdentifier.DeviceId));
                paramsList.Add(new Parameter(GRAPHICS, "VendorId", info.DeviceIdentifier.VendorId));
                // The 64-bit driver version is split into four 16-bit fields in machine byte
                // order, highest field first; for example, the bytes 01 00 02 00 03 00 04 00 read
                // on little-endian give 4.3.2.1.
                var driverVer = BitConverter.GetBytes(info.DeviceIdentifier.DriverVersion);
                // Fields are read unsigned, so every part is non-negative for the Version constructor.
                paramsList.Add(new Parameter(GRAPHICS, "DriverVersion", new Version(BitConverter.ToUInt16(driverVer,6),BitConverter.ToUInt16(driverVer,4),BitConverter.ToUInt16(driverVer,2),BitConverter.ToUInt16(driverVer,0))));
                paramsList.Add(new Parameter(GRAPHICS, "Description", info.DeviceIdentifier.Description));
                paramsList.Add(new Parameter(GRAPHICS, "Driver", info.DeviceIdentifier.Driver));
                paramsList.Add(new Parameter(GRAPHICS, "DeviceIdentifier", info.DeviceIdentifier.Guid));
            }
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            foreach (var parameter in paramsList)
            {
                // Every line, including the last, ends with Environment.NewLine.
                builder.Append(parameter.ToString()+Environment.NewLine);
            }
            return builder.ToString();
        }

        public IEnumerator<Parameter> GetEnumerator()
        {
            return paramsList.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return paramsList.GetEnumerator();
        }
        #endregion
        #region type declarations
        public class Parameter
        {
            public string Category { get; private set; }
            public string Name { get; private set; }
            public string Value { get; private set; }

            /// <summary>
            /// Conversion is tried in order: null gives "?", a bool gives Да or Нет, a Size goes
            /// through SerializeHelper, an Exception gives its Message, and anything else uses
            /// ToString. For example, ProcessorCount 8 gives "8" and Is64BitProcess true gives
            /// "Да".
            /// </summary>
            public Parameter(string category, string name, object value)
            {
                Category = category;
                Name = name;
                if (value == null)
                    Value = "?";
                else if (value is bool)
                    Value = (bool)value ? "Да" : "Нет";
                else if (value is Size)
                    Value = SerializeHelper.Size_ToString((Size)value);
                else if (value is Exception)
                    Value = ((Exception)value).Message;
                else
                    Value = value.ToString();
            }

            public override string ToString()
            {
                return Name + ": " + Value;
            }
        }
        #endregion
    }
}
