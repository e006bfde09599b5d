using System.Text;
using UnityEngine;

/// <summary>
/// The save a new game starts from. The asset holds the document as the text of a save file
/// (what SaveDocument writes); each read of Document gives a fresh copy of it.
/// </summary>
public class SaveDocumentAsset : ScriptableObject
{
	[SerializeField]
	private string _documentText;

	public SaveDocument Document
	{
		get { return SaveDocument.FromRawBytes(Encoding.UTF8.GetBytes(_documentText)); }
	}
}
