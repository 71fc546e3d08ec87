/*
 * Public static string fields whose values repeat their own names, used as lookup keys; they are
 * not readonly, so any code can reassign them.
 */
namespace LocalizationEditor
{
	public class LESampleKeys
	{	
		public static string SampleTitle = "SampleTitle";
		public static string LangLabel = "LangLabel";
		public static string GUITextKey = "GUITextKey";
		public static string TextMeshKey = "TextMeshKey";
		public static string FromCodeKey = "FromCodeKey";
		public static string ar ="ar";
		public static string he ="he";
		public static string ur ="ur";
	}
}
