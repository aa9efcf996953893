/*
 * Decides which sound-related properties of a camera, or of a multi-selection of cameras, become
 * read-only in a property grid. GetProperties takes the base descriptor set and derives a video
 * flag and a sound flag from the selected objects. It then marks СостояниеЗвука read-only when the
 * video flag is false, and ВыводитьЗвук read-only when the sound flag is false.
 */
using System;
using System.Collections.Generic;
using MyMenu;
using System.ComponentModel;

using commonUtils;
using vi;
using ВидеоКлиент.Imp;
using System.Collections;

namespace ВидеоКлиент.utils.Convertors {
    public class КамераСоЗвукомConverter : ВидеовходConverter {
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes) {
            PropertyDescriptorCollection retValue =  base.GetProperties(context, value, attributes);
            bool bEnableVideo = false;
            bool bEnableSound = false;
            // For a single selection, the video flag starts from whether the camera is switched
            // on. For an IP camera it is then forced false on a registrator channel and otherwise
            // inverted, so an IP camera in state Вкл that is not a registrator channel gives
            // false.
            if (context.Instance is КамераСоЗвуком) {
                КамераСоЗвуком cam = (КамераСоЗвуком)context.Instance;
                bEnableVideo = (cam.Состояние == ВклВыклType.Вкл);
                IPКамера ipCam = cam as IPКамера;
                if (ipCam != null) {
                    if (ipCam.Model == IPCamModelType.Zetta_AP550VF)
                        bEnableVideo = true;
                    if(IPCamModelHelper.IsRegistratorChannel(ipCam.Model))
                        bEnableVideo = false;
                    else
                        bEnableVideo = !bEnableVideo;
                }
                // Sound counts only when the camera is bound to a cell and its sound state is Вкл.
                bEnableSound = cam.камераПривязанаКЯчейке() && cam.СостояниеЗвука == ВклВыклType.Вкл;
            }
            else if (context.Instance is ICollection) {
                // For a multi-selection, both flags start false and items are visited in order, so
                // a later registrator-channel IP camera clears a video flag set by an earlier
                // item. Items that are not КамераСоЗвуком are skipped.
                foreach (Object item in (ICollection)context.Instance) {
                    КамераСоЗвуком cam = item as КамераСоЗвуком;
                    if (cam != null) {
                        IPКамера ipCam = cam as IPКамера;
                        if (ipCam!= null) {
                            if(IPCamModelHelper.IsRegistratorChannel(ipCam.Model))
                                bEnableVideo = false;
                            else if (cam.Состояние == ВклВыклType.Выкл)
                                bEnableVideo = true;
                        } else if (cam.Состояние == ВклВыклType.Вкл)
                            bEnableVideo = true;
                        if (cam.камераПривязанаКЯчейке() && cam.СостояниеЗвука == ВклВыклType.Вкл) 
                            bEnableSound= true;
                    }
                }
            }
            // With both flags set nothing is locked, so the base collection is returned untouched.
            if(bEnableVideo && bEnableSound) return retValue;
            // Each descriptor is cast to MyPropertyDescriptor, so the base converter has to return
            // that type for this loop to run.
            foreach (MyPropertyDescriptor pd in retValue) {
                if (!bEnableVideo) {
                    if (pd.Name == "СостояниеЗвука") pd.ReadOnly = true;
                }
                if (!bEnableSound) {
                    if (pd.Name == "ВыводитьЗвук") pd.ReadOnly = true;
                }
            }
            return retValue;
        }
    }
}
