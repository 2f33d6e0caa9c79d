// Stand-in for the phone's OS, and no more: it launches the app's launcher activity as Android's
// launcher would (create, start, resume), runs the app's main thread until it is stopped (Ctrl-C or
// end of standard input), then pauses, stops and destroys the activity. The app's data folder is
// $GALSAREX_DATA_DIR (see stubs/Android).
using System;
using System.Threading;
using Android.App;
using Android.OS;
using galsarex.android;

Looper.PrepareMainLooper();
Console.CancelKeyPress += (sender, e) =>
{
    e.Cancel = true;
    Looper.MainLooper.Quit();
};
new Thread(() =>
{
    while (Console.ReadLine() != null) { }
    Looper.MainLooper.Quit();
}) { IsBackground = true }.Start();

Instrumentation instrumentation = new Instrumentation();
MainActivity activity = new MainActivity();
instrumentation.CallActivityOnCreate(activity, null);
instrumentation.CallActivityOnStart(activity);
instrumentation.CallActivityOnResume(activity);

Looper.Loop();

instrumentation.CallActivityOnPause(activity);
instrumentation.CallActivityOnStop(activity);
instrumentation.CallActivityOnDestroy(activity);
