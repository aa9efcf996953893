/*
 * Face analysis modes numbered 0 to 3; value 0 is labelled visitor counting rather than a face
 * detector.
 */
using System.ComponentModel;

namespace ВидеоКлиент.utils
{
	public enum FaceAlgorithm
	{
		[Description("Подсчёт посетителей")]
		Выкл = 0,

		[Description("Детектор лиц")]
		LBP = 1,

		[Description("Детектор лиц (HAAR)")]
		HAAR = 2,

		[Description("Детектор лиц (HAAR v2)")]
		HAARalt = 3
	}
}
