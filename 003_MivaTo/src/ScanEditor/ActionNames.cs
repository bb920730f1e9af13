/*
 * Defines internal string constants in two groups: capitalized source names and lower-camel-case
 * action names. Each is const, so its value is fixed at compile time.
 */
namespace ScanEditor
{
	internal class ActionNames
	{
		internal const string CameraSource = "Camera";
		internal const string DocumentsSource = "Documents";
		internal const string MobileSource = "Mobile";
		internal const string ScanSource = "Scan";
		internal const string ScanSnapBridgeSource = "ScanSnapBridge";

		/// <summary>
		/// Action values use lower camel case, unlike the capitalized source values above.
		/// </summary>
		internal const string EditAction = "edit";
		internal const string MoveLeftAction = "moveLeft";
		internal const string MoveRightAction = "moveRight";
		internal const string DiscardAction = "discard";
		internal const string DiscardAllAction = "discardAll";
		internal const string ApplyToAllAction = "applyToAll";
		internal const string DiscardMultiAction = "discardMulti";
	}
}
