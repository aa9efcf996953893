using System;

namespace vi
{
    /// <summary>
    /// Настройки Джойстика
    /// </summary>
    public class JoystickSettings
    {
        /// <summary>
        /// Id Джойстика
        /// </summary>
        public Guid Id;

        /// <summary>
        /// Точность = на какое количество значащих бит отбрасывается позиция джойстика. Больше точность - дискретнее сигнал.
        /// Default value - 3
        /// </summary>
        public const int PrecisionDefaultValue = 3;

        /// <summary>
        /// Number of low-order bits dropped from the raw stick position; larger values give coarser
        /// steps.
        /// </summary>
        public int Precision;

        /// <summary>
        /// Sixteen is the default for PanTiltMaxSpeed, which accepts 0 to 255.
        /// </summary>
        public const int MaxSpeedDefaultValue = 16;

        /// <summary>
        /// Максимальная скорость от 0 до 255
        /// 16 - default value is half scroll (14 scroll / 2) * 2 (16 / 14)
        /// </summary>
        public int PanTiltMaxSpeed;

        /// <summary>
        /// Максимальная скорость от 0 до 14
        /// </summary>
        public int ZoomMaxSpeed;

    }
}
