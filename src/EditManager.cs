/// <summary>
/// Singleton holding the current edit mode; setting a mode also sets both page counts, to 4 for
/// PhotoEdit and 8 for any other mode.
/// </summary>
public class EditManager : Singleton<EditManager>
{
    public EditType current_EditType;

    public int pagepointCount;
    public int stickerPageCount;

    private EditManager()
    {

        current_EditType = EditType.None;
    }

    public void SetEditType(EditType type)
    {
        current_EditType = type;
		if (type == EditType.PhotoEdit) {
			pagepointCount = 4;
			stickerPageCount = 4;
		} else {
			pagepointCount = 8;
			stickerPageCount = 8;
		}
    }
}

public enum EditType { None, PhotoEdit, MakeUp }
