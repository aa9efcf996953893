/*
 * Adapts a Видеовход camera to the COM-visible ICamera interface; each member reads the wrapped
 * object on every call, so values follow its current state rather than a copy taken at
 * construction.
 */
using System;
using ВидеоКлиент.Imp;
using ВидеоКлиент.utils;

namespace Domination.Imp
{
    public class CameraWrapper : ICamera
    {
        private Видеовход камера;

        public CameraWrapper(Видеовход камера)
        {
            this.камера = камера;
        }

        string ICamera.Name
        {
            get { return камера.Название; }
        }

        int ICamera.Index
        {
            get { return камера.ПорядковыйНомер; }
        }

        /// <summary>
        /// Only the Вкл state counts as enabled; any other ВклВыклType value reports false.
        /// </summary>
        bool ICamera.Enabled
        {
            get { return камера.Состояние == ВклВыклType.Вкл; }
        }

        bool ICamera.CanConnect
        {
            get { return камера.МожемПодключиться; }
        }

        bool ICamera.CanModify
        {
            get { return камера.МожемНастраивать; }
        }

        bool ICamera.CanPlay
        {
            get { return камера.МожемВоспроизводить; }
        }

        bool ICamera.CanTurn
        {
            get { return камера.МожемУправлять; }
        }
    }
}
