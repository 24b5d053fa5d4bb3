/*
 * Turns the battery extras of a received intent into a whole percentage and saves it as
 * "BatteryLevel" in the preferences held by DataHolder's shared instance.
 */
using System;
using Android.Content;
using Com.WelveLor;

namespace Voyage
{
    class MyBroadcastReceiver : BroadcastReceiver
    {
        MainActivity mainActivity;
        protected DataHolder dataHolder;

        public MyBroadcastReceiver(MainActivity mainActivity)
        {
            this.mainActivity = mainActivity;
            this.dataHolder = DataHolder.getInstance();
        }

        public override void OnReceive(Context context, Intent intent)
        {
            //Trata o battery level.
            int level = intent.GetIntExtra("level", -1);
            int scale = intent.GetIntExtra("scale", -1);
            // For example, level 37 and scale 50 give 74; if both extras are absent, -1 over -1
            // gives 100.
            int fixedLevel = Convert.ToInt32(Math.Floor(level * 100.0 / scale));

            var editor = dataHolder.Preferences.Edit();
            editor.PutInt("BatteryLevel", fixedLevel);
            editor.Commit();
        }
    }
}
