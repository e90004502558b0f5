// Stand-in do Plugin.Vibrate: CrossVibrate.Current guarda cada vibração pedida (o aparelho as mostra).
using System;
using System.Collections.Generic;
using Plugin.Vibrate.Abstractions;

namespace Plugin.Vibrate.Abstractions
{
	public interface IVibrate
	{
		void Vibration(TimeSpan duration);
	}
}

namespace Plugin.Vibrate
{
	public static class CrossVibrate
	{
		sealed class Vibrador : IVibrate
		{
			public void Vibration(TimeSpan duration) { lock (Vibracoes) Vibracoes.Add(duration); }
		}

		public static IVibrate Current { get; } = new Vibrador();
		public static List<TimeSpan> Vibracoes { get; } = new List<TimeSpan>();
	}
}
