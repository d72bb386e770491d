/*
 * Bridges the Android image picker to the editing scenes. The singleton's constructor subscribes
 * to the static PickerEventListener events and spawns the listener object from Resources, kept
 * across scene loads, while Clear undoes the subscriptions. PickOneImage starts the picker; a
 * loaded image is reoriented per its reported orientation, saved as a PNG, and its path is handed
 * to GameMgr as scene data before the matching edit scene loads. Cancelling in makeup mode returns
 * to the makeup scene.
 */
using System;
using UnityEngine;
using ImageAndVideoPicker;

public class ImagePickerUtils:Singleton<ImagePickerUtils>
{
    private Texture2D texture;
    string log = string.Empty;

    /// <summary>
    /// The constructor must stay non-public: Singleton&lt;T&gt; creates instances only through a
    /// non-public parameterless constructor.
    /// </summary>
    private ImagePickerUtils()
    {
        PickerEventListener.onImageSelect += OnImageSelect;
        PickerEventListener.onImageLoad += OnImageLoad;
        PickerEventListener.onVideoSelect += OnVideoSelect;
        PickerEventListener.onError += OnError;
        PickerEventListener.onCancel += OnCancel;
        // The prefab is loaded by name from a Resources folder; a missing prefab makes Instantiate
        // throw out of the constructor.
        GameObject pickerObj = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("PickerEventListener"));
        pickerObj.name = "PickerEventListener";
        UnityEngine.Object.DontDestroyOnLoad(pickerObj);
    }

    public void PickOneImage()
    {
        // Exceptions from the native call are passed to Log.d instead of propagating.
        try
        {
            AndroidPicker.BrowseImage(false,1,1);
        }
        catch(Exception e)
        {
            Log.d(e.Message + "  \n"+ e.StackTrace);
        }
    }

    /// <summary>
    /// Overrides the base Clear, which throws; unsubscribing keeps the static events from calling
    /// this instance after it is dropped.
    /// </summary>
    public override void Clear()
    {
        PickerEventListener.onImageSelect -= OnImageSelect;
        PickerEventListener.onImageLoad -= OnImageLoad;
        PickerEventListener.onVideoSelect -= OnVideoSelect;
        PickerEventListener.onError -= OnError;
        PickerEventListener.onCancel -= OnCancel;
    }

    private void OnImageSelect(string imgPath, ImageAndVideoPicker.ImageOrientation imgOrientation)
    {
        Debug.Log("Image Location : "+imgPath);
        log += "\nImage Path : "+imgPath;
        log += "\nImage Orientation : " + imgOrientation;
    }

    private void OnImageLoad(string imgPath, Texture2D tex, ImageAndVideoPicker.ImageOrientation imgOrientation)
    {
        Debug.Log("Image Location : "+imgPath);
        texture = RotateTexture(tex,imgOrientation);
        
        try
        {
            // save texture  
            var textureName = C.GetTextureName("pick");  
            System.IO.File.WriteAllBytes(textureName, texture.EncodeToPNG());  
            // The edit type picks the target scene: PhotoEdit goes to the photo edit scene and any
            // other type to the makeup edit scene; the same test chooses which scene to load, so
            // the two must agree.
            if (Singleton<EditManager>.Instance.current_EditType==EditType.PhotoEdit)
            {
                Singleton<GameMgr>.Instance.SetSceneData(C.PHOTO_EDIT_SCENE,new SceneData(){ContentType = ContentType.Texture, SceneTitle = "Edit",BackSceneName = C.HOME_SCENE_NAME, SceneContent = textureName});
            }
            else
            {
                Singleton<GameMgr>.Instance.SetSceneData(C.MAKEUP_EDIT_SCENE_NAME,new SceneData(){ContentType = ContentType.Texture, SceneTitle = "Edit",BackSceneName = C.HOME_SCENE_NAME, SceneContent = textureName});
            }
            // load edit scene  
            Singleton<GameMgr>.Instance.LoadScene(Singleton<EditManager>.Instance.current_EditType==EditType.PhotoEdit ? C.PHOTO_EDIT_SCENE : C.MAKEUP_EDIT_SCENE_NAME);
        }
        catch (Exception e)
        {
            Log.e(e.Message+"\n"+e.StackTrace);
            // Any failure while saving, setting scene data or loading shows an alert dialog
            // through PluginManager's internalSDk.
            PluginManager.Instance.internalSDk.popAlertDialog("Pick photo failed!");
        }
    }
    void OnVideoSelect(string vidPath)
    {
        Debug.Log("Video Location : "+vidPath);
        log += "\nVideo Path : "+vidPath;
        Handheld.PlayFullScreenMovie("file://"+vidPath,Color.blue,UnityEngine.FullScreenMovieControlMode.Full, UnityEngine.FullScreenMovieScalingMode.AspectFill);
    }
    void OnError(string errorMsg)
    {
        Debug.Log("Error : "+errorMsg);
        log += "\nError :"+ errorMsg;
    }
    void OnCancel()
    {
        Debug.Log("Cancel by user");
        log += "\nCancel by user";
        // Only makeup mode navigates on cancel; in photo edit mode the current scene stays.
        if (Singleton<EditManager>.Instance.current_EditType == EditType.MakeUp)
        {
            Singleton<GameMgr>.Instance.LoadScene(C.MAKEUP_SCENE_NAME);
        }
    }
    
    /// <summary>
    /// Returns the input itself for Up, a new texture for each other listed orientation, and null
    /// for any orientation not listed. Each case copies pixel by pixel with GetPixel and SetPixel,
    /// so cost grows with image size, and Apply uploads the result.
    /// </summary>
    public static Texture2D RotateTexture(Texture2D texture,ImageOrientation orientation)
    {
        Texture2D t = null;
        switch (orientation)
        {
            case ImageOrientation.Up:
                // return texture
                return texture;
            case ImageOrientation.Up2:
                // rotate texture 180`
                t = new Texture2D(texture.width,texture.height);  
                // Both axes are mirrored: in a 4x3 image, output (0,0) reads source (3,2).
                for (int i=0; i<t.width; i++) {  
                    for (int j=0; j<t.height; j++) {  
                        t.SetPixel(i, j, texture.GetPixel((t.width-1)-i, (t.height-1)-j));  
                    }  
                }  
                t.Apply();
                return t;
            case ImageOrientation.Left:
                // rotate texture 90` clockwise
                t = new Texture2D(texture.height,texture.width);  
                for (int i=0; i<t.width; i++) {  
                    for (int j=0; j<t.height; j++) {  
                        t.SetPixel(i, j, texture.GetPixel((t.height-1)-j, i));  
                    }  
                }
                t.Apply();
                return t;
            case ImageOrientation.Left2:
                // rotate texture 90` counter clockwise
                t = new Texture2D(texture.height,texture.width);
                for (int i=0; i<t.width; i++) {  
                    for (int j=0; j<t.height; j++) {  
                        t.SetPixel(i, j, texture.GetPixel(j, (t.width-1)-i));  
                    }  
                }
                t.Apply();
                return t;
            case ImageOrientation.Right:
                // flip texture vertically
                t = new Texture2D(texture.width, texture.height); 
                for (int i=0; i<t.width; i++)  
                {  
                    for (int j=0; j<t.height; j++) {  
                        t.SetPixel(i, j, texture.GetPixel(i, (t.height-1)-j));  
                    }  
                }
                t.Apply();
                return t;
            case ImageOrientation.Right2:
                // flip texture horizontally
                t = new Texture2D(texture.width, texture.height); 
                for (int i=0; i<t.width; i++)  {  
                    for (int j=0; j<t.height; j++) {
                        t.SetPixel(i, j, texture.GetPixel((t.width-1)-i, j));  
                    }  
                }  
                t.Apply();
                return t;
            case ImageOrientation.UpMirrored:
                // mirror texture horizontally
                t = new Texture2D(texture.width, texture.height); 
                for (int i=0; i<t.width; i++)  {  
                    for (int j=0; j<t.height; j++) {
                        t.SetPixel(i, j, texture.GetPixel((t.width-1)-i, j));  
                    }  
                }  
                t.Apply();
                return t;
            case ImageOrientation.DownMirrored:
                // mirror texture vertically
                t = new Texture2D(texture.width, texture.height); 
                for (int i=0; i<t.width; i++)  
                {  
                    for (int j=0; j<t.height; j++) {
                        t.SetPixel(i, j, texture.GetPixel(i,(t.height-1)-j));  
                    }  
                }  
                t.Apply();
                return t;
            default:
                return null;
        }
    }
}
