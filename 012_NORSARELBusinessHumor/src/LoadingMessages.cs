/*
 * Produces a random one-line loading message. It is either a line picked from a fixed text file or
 * a three-word phrase built from word lists and ending in an ellipsis.
 */
using System;

namespace NORSAREL.Business.Humor
{
	public static class LoadingMessages
	{
		public static string GetMessage()
		{
			// Next's upper bound is exclusive, so this yields 0 or 1 with even odds, and the
			// default branch returning null is not reached.
			switch (new Random().Next(0, 2))
			{
				case 0:
					return LoadFromFile();
				case 1:
					return Generate1();
				default:
					return null;
			}
		}

		private static string LoadFromFile()
		{
			var lines = System.IO.File.ReadAllLines(@"c:\NORSAREL\Business\Humor\LoadingMessages.txt");
			// An empty file makes Next(0, 0) return 0, so indexing throws; a missing file throws
			// from ReadAllLines.
			return lines[new Random().Next(0, lines.Length)];
		}

		private static string Generate1()
		{
			string[] Buzzwords1 = new[] { "Recalibrating", "Excavating", "Finalizing", "Reticulating", "Acquiring", "Locking", "Fueling", "Extracting", "Binding", "Transglutinating", "Fine-tuning", "Reconfoobling", "Acetylating", "Condensing", "Expanding", "Decondensing", "Loading", "Commencing", "Completing", "Editing", "Splicing", "Detecting", "Configuring", "Transporting", "Synthesizing" };
			string[] Buzzwords2 = new[] { "flux", "data", "spline", "storage", "plasma", "cache", "laser", "injector", "radiant", "histone", "chromatin", "transcription", "transactional", "intron", "codon", "messenger", "intergalactic", "intragalactic", "protein", "product" };
			string[] Buzzwords3 = new[] { "capacitor", "assembler", "conductor", "disk", "detector", "integrator", "post-processor", "pre-processor", "processor", "goatherd", "energymotron", "sequence" };
			var rnd = new Random();
			// Each word is picked independently, giving 25 × 20 × 12 = 6000 combinations; indices
			// 0, 0, 0 give "Recalibrating flux capacitor...".
			return Buzzwords1[rnd.Next(0, Buzzwords1.Length)] + " " + Buzzwords2[rnd.Next(0, Buzzwords2.Length)] + " " + Buzzwords3[rnd.Next(0, Buzzwords3.Length)] + "...";
		}
	}
}
