using UnityEngine;

// Customized inspector help boxes / logbooks.
// ------------------------------------------
public class CFX_InspectorHelp : MonoBehaviour
{
	public bool Locked;
	public string Title;
	[Multiline(20)] public string HelpText;
	public int MsgType = 0; // 0-none, 1-info, 2-warning, 3-error

	/// <summary>
	/// Adds an inspector context menu entry that only clears Locked.
	/// </summary>
	[ContextMenu("Unlock editing")]
	void Unlock()
	{
		Locked = false;
	}
}
