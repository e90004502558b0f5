// Stand-in do Mono.Android (Android.App, Android.OS, Android.Widget, Android.Runtime): Application.Context,
// Activity/Bundle/ActivityAttribute como a MainActivity os usa, Toast (o texto mostrado fica em Toast.Mostrados,
// que o aparelho stand-in exibe) e ResourceIdManager.
using System;
using System.Collections.Generic;

namespace Android.App
{
    public class Application
    {
        // O contexto do app; Forms.Init o define se ainda não houver um.
        public static Android.Content.Context Context { get; set; } = new Android.Content.Context();
    }

    public class Activity : Android.Content.Context
    {
        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public bool MainLauncher { get; set; }
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }
}

namespace Android.Widget
{
    public enum ToastLength
    {
        Short,
        Long
    }

    public class Toast
    {
        public static readonly List<string> Mostrados = new List<string>();

        readonly string texto;

        Toast(string texto)
        {
            this.texto = texto;
        }

        public static Toast MakeText(Android.Content.Context context, string text, ToastLength duration)
        {
            return new Toast(text);
        }

        public void Show()
        {
            lock (Mostrados)
                Mostrados.Add(texto);
        }
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        // No aparelho real ajusta os ids de recursos gerados; aqui os ids de Resource não mudam.
        public static void UpdateIdValues()
        {
        }
    }
}
