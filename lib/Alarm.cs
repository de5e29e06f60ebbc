using System.Xml.Linq;
using ASM970.Lib.AlarmSetting;
using ASM970.Lib.XML;

namespace ASM970.Lib.AlarmSetting
{
    public class AlarmSettingData
    {
        public string SoundFile = "";
        public bool IsSound;
    }
}

namespace ASM970.Lib.Alarm
{
    public class AlarmAssist
    {
        public XMLServerInfo info;
        public AlarmSettingData SettingData = new AlarmSettingData();

        /// <summary>Reads the Alarm element of the server settings (the object is kept: callers hold it).</summary>
        public void setXML()
        {
            XElement alarm = info == null ? null : info.Alarm;
            SettingData.SoundFile = alarm == null ? "" : ((string)alarm.Attribute("SoundFile") ?? "");
            SettingData.IsSound = alarm != null && (string)alarm.Attribute("IsSound") == "1";
        }
    }
}
