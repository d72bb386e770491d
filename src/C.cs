/*
 * Central static configuration: scene names, resource folder roots, audio clip paths, store keys
 * and video settings. Helpers join those roots with a name through PathCombine, which turns null
 * parts into empty strings before calling Path.Combine. The static constructor fixes the video
 * size from the screen the first time the class is used. Two counters in static fields make the
 * random voice-over pickers speak only on every fourth call each. GetTextureName and
 * GetVideoFilePath create their target directories before returning a path. GetIAPID maps a store
 * key to a product id set chosen by the Android IAP manager's platform code.
 */
using UnityEngine;
using System;
using System.IO;
using DalteBex;

public class C {
	public const string PROJECT_NAME = "Rainbow Lens Selfie";

	public const string STUDIO_SITE = "http://www.studio.example/";
	public const string STUDIO_PRIVACY_SITE = "http://www.studio.example/privacy/";
	public const string GAME_SITE = "http://www.studio.example/princess-mirror";

	public const long OneDaySeconds = 24 * 60 * 60;
	public const string HasRated = "HasRated";

	public static float SHOW_TIME = 17.0f;//最长停留时间

	public const int HOME_TIMES_BEFORE_RATEUS = 3;

	public static float BUTTON_ACTION_DELAY_WITH_SOUND = 3f;//小频按键声音延时关闭界面时间

	/// <summary>
	/// Static field initializers run in textual order, so TEXTURE_CACHED_ROOT, built from this
	/// value further down, must stay below it. Moved above, it would read null and become just
	/// "/textures/". STORY_LIST_DATA_PATH depends on STORY_DATA_ROOT in the same way.
	/// </summary>
	public static string CACHED_ROOT = Application.persistentDataPath + "/Cache/";
	public static string CASCADE_FILE = "haarcascade_frontalface_alt.xml";
	public static string LANDMARK_FILE_NAME = "shape_predictor_68_face_landmarks_for_mobile.dat";

	public static string HOME_SCENE_NAME = "Home";
	public static string COMIC_SCENE_NAME = "Comic";
	public static string SELFIE_SCENE_NAME = "Selfie"; //拍照界面
	public static string VIDEO_SCENE_NAME = "Video"; //视频界面
	public static string PHOTO_EDIT_SCENE = "PhotoEdit"; //后期界面
	public static string SAVE_AND_SHARE_SCENE = "SaveAndShare"; //保存和分享
	public static string LAUNCH_SCENE_NAME = "Launch";
	public static string LOADING_SCENE_NAME = "Loading";
	public static string MAKEUP_SCENE_NAME = "MakeUp";
	public static string MAKEUP_EDIT_SCENE_NAME = "MakeUpEdit";

	public const string MODULE_NAME_HOME = "selfie1.0_home";
	public const string MODULE_NAME_SELFIE = "selfie1.0_core_selfie";
	public const string MODULE_NAME_VIDEO = "selfie1.0_core_video";
	public const string MODULE_NAME_ALBUM = "selfie1.0_core_album";
	public const string MODULE_NAME_COMIC = "selfie1.0_core_comic";

	public const float SCENE_LOADING_TIME = 3.5f;//进场景的等待时间

	public static string POPUP_WINDOW_PREFAB_ROOT = "Prefabs/UIElement/";
	public static string STORE_WINDOW_NAME = "StorePanel";
	public static string MINISTORE_WINDOW_NAME = "MiniStorePanel";
	public static string ALERT_WINDOW_NAME = "AlertPanel";
	public static string OK_CANCEL_WINDOW_NAME = "OkCancelPanel";
	public static string RATEUS_WINDOW_NAME = "RateUsPanel";
	public static string RATEUS_WINDOW_NAME2 = "RateUsPanel2";
	public static string MAKE_UP_WINDOW_NAME = "MakeUpPopWindow";

	public static string STORY_DATA_ROOT = "stories/";
	public static string STORY_LIST_DATA_PATH = STORY_DATA_ROOT + "StoryData";
	public static string STORY_TEXTURE_ROOT = "Stories/";

	public const string STORE_FILTERS_PACK = "filters";
	public const string STORE_MAKEUP_PACK = "makeUp";
	public const string STORE_DECORATES_PACK = "decorates";
	public static string STORE_FILTERS_PACK_ICON = "Filter_pack";
	public static string STORE_MAKEUP_PACK_ICON = "makeup_pack";
	public static string STORE_DECORATES_PACK_ICON = "Decoration_Pack";

	/*
	 * 音频资源
	 * Audio Resources
	 */
	public const string AUDIO_ROOT = "Audios/";
	/// <summary>
	/// Unlike the static string fields, these const concatenations are resolved by the compiler, so
	/// their order in the class does not matter.
	/// </summary>
	public const string FILTER_AUDIO_ROOT = AUDIO_ROOT + "FilterBGM/";
	public const string SFX_AUDIO_ROOT = AUDIO_ROOT + "SFX/";
	public const string VOICEOVER_AUDIO_ROOT = AUDIO_ROOT + "VoiceOver/";

	public const string SFX_SHOP_BUY = SFX_AUDIO_ROOT + "button_shop_buy";
	public const string BTN_FUNCTION_CLICK = SFX_AUDIO_ROOT + "anniu_katong5";
	public const string GROOT_CLICK_SOUND_NAME = SFX_AUDIO_ROOT + "anniu-katong7";
	public const string BTN_BACK = SFX_AUDIO_ROOT + "back";
	public const string BTN_CANCEL = SFX_AUDIO_ROOT + "cancel";
	public const string POP_SHOP_AUDIO_OPEN = SFX_AUDIO_ROOT + "pop_up_open";
	public const string POP_SHOP_AUDIO_CLOSE = SFX_AUDIO_ROOT + "pop_up_close";

	public const string VO_LOGO = VOICEOVER_AUDIO_ROOT + "VO_logo";
	public const string VO_SELFIE = VOICEOVER_AUDIO_ROOT + "VO_selfie";
	public const string VO_RECORD = VOICEOVER_AUDIO_ROOT + "VO_record";
	public const string VO_ABLUM = VOICEOVER_AUDIO_ROOT + "VO_ablum";
	public const string VO_COMIC = VOICEOVER_AUDIO_ROOT + "VO_makeup";

	public const string SFX_RECORD_START = SFX_AUDIO_ROOT + "record_start";
	public const string SFX_RECORD_STOP = SFX_AUDIO_ROOT + "record_stop";
	public const string SFX_MAGIC_SPELL = SFX_AUDIO_ROOT + "Magic_Spell";

	public const string HOME_BGM = AUDIO_ROOT + "home bgm";

	public const string MAGIC_WAND = SFX_AUDIO_ROOT + "MagicWand";
	public const string AUDIO_BUTTON_CAMERA = SFX_AUDIO_ROOT + "button_camera";

	/// <summary>
	/// Shared pool for both random voice-over pickers: GetRandomVOselfie can pick any of the eight
	/// entries, while GetRandomVOedit picks only entries 0, 2 and 5.
	/// </summary>
	private static string[] commonVOs = { 
		"1 - I love it",
		"2 - humm. it's very comfortable",
		"3 - big surprise",
		"4 - hhhh it's funny",	
		"5 - cool stuff on you",
		"6 - very nice",
		"7 - let us party",
		"8 - It fits you perfectly"
	};

	/// <summary>
	/// Indexed by filter position, with ten entries lining up with closeMouthFilterVOs. An empty
	/// entry means that filter has no voice for this mouth state, and the getter then returns
	/// string.Empty instead of a path.
	/// </summary>
	private static string[] openMouthFilterVOs = { 
		"filter1 open",
		"filter2 open",
		string.Empty,
		"filter4 open",
		"filter5 open",
		string.Empty,
		string.Empty,
		"filter8 open",
		"filter9 open",
		string.Empty,
	};

	private static string[] closeMouthFilterVOs = { 
		string.Empty,
		string.Empty,
		"filter3 close",
		"filter4 close",
		string.Empty,
		"filter6 close",
		string.Empty,
		string.Empty,
		string.Empty,
		"filter10 close",
	};

	/// <summary>
	/// Pool for GetRandomBGM, which may return any of these eighteen names; bgms2 below is read by
	/// index through GetBGM instead.
	/// </summary>
	private static string[] bgms = { 
		"Chasing the Dolphins on the Sea", 
		"feeling-fantasdtic", 
		"funny_sunny_day", 
		"Happy Day", 
		"Happy Faces", 
		"Happy Ukulele Advert Loop",
		"happy-whistle", 
		"holiday-on-the-sea", 
		"in-the-garden-of-eden", 
		"LATIN SUMMER",
		"puddle-splash", 
		"Summer Games", 
		"Summer Party", 
		"Summer Ukulele Tune", 
		"summer-fun", 
		"Sunny Day", 
		"sweet-ukulele", 
		"Upbeat Ukulele"
	};

	private static string[] bgms2 = { 
		"1 Summer Party",
		"2 Sunny Day",
		"3 LATIN SUMMER",
		"4 cocktail-beach",
		"5 feeling-fantasdtic",
		"6 as-cool-as",
		"7 catchy-comedy-jazz",
		"8 not-just-a-business",
		"9 Teenage",
		"10 home-to-carolina"
	};
	//the count to play VO_popup
	private static int selfieVoCount = 0;
	/// <summary>
	/// Kept separate from selfieVoCount, so the every-fourth-call cadence of GetRandomVOedit counts
	/// only its own calls.
	/// </summary>
	private static int editVoCount = 0;
	//selected VO index
	private static int currentEditVo = 0;
	
	private const string COMIC_VOICOVER_ROOT = "Audios/VoiceOver/Comics/";

	public static string BGM_HOME = "peaceful_roads";

	/// <summary>
	/// Absolute location under the streaming assets folder, unlike the relative roots elsewhere;
	/// GetAudioStreamingPath adds the name and the .mp3 extension.
	/// </summary>
	public static string AUDIO_STREAMING_ROOT = Application.streamingAssetsPath + "/Audio/FilterBGM/";

	public static string TEX_KEY_PHOTO = "Photo";
	public static string TEX_KEY_PHOTO_WITH_STICKER = "PhotoWithSticker";

	/// <summary>
	/// 特殊素材路径 关键词
	/// </summary>
	public static string TEX_KEY_LONG_COMIC = "comic";

	/// <summary>
	/// The texture cached root.need clean while logout ro login
	/// </summary>
	public static string TEXTURE_CACHED_ROOT = CACHED_ROOT + "/textures/";

	public static string MATERIAL_ROOT = "Shaders/_FilterMat/";

	public static string DECORATE_MATERIAL_ROOT = "Materials/_DecorateMat/";

	public static string BLEND_ROOT = "Textures/Blends/";
	public static string FILTER_PARTICLE_ROOT = "Prefabs/_Particle/";
	public static string SPINE_ANIMATION_NAME = "animation";
	public static string DECORATE_SPINE_ROOT = "FilterSetAnim/";
	public static string DECORATE_TEX_ROOT = "Textures/decorates/";

	//eg: Textures/decorates/filter2/NosePart

	public static string NOSE_PART = "NosePart";
	public static string CROWN_PART = "CrownPart";
	public static string EYE_GLASSES_PART = "EyeGlassesPart";
	public static string EYE_SHADOW_PART = "EyeShadowPart";
	public static string LIPS_PART = "LipsPart";
	public static string CHEEK_PART = "CheekPart";
	public static string WREATH_PART = "WreathPart";
	public static string CAT_EAR_PART = "CatEarPart";
	public static string DEER_HORN_PART = "DeerHornPart";
	public static string SLOP_HAT_PART = "SlopHatPart";
	public static string HAIR_PART = "HairPart";

	public static int PART_DEPTH = 5;

	/// <summary>
	/// 贴纸根目录
	/// </summary>
	public static string STICKER_TEX_ROOT = "Stickers/";
	public static string STICKER_DATA_FILE = "StickerData";
	public static string FILTER_DATA_FILE = "FilterData";

	/// <summary>
	/// The prefab root.
	/// </summary>
	public static string PREFAB_ROOT = "Prefabs/";

	//录制意境
	public const float RECORD_DURATION = 15f;

	/// <summary>
	/// Filled in by the static constructor rather than by initializers, because the values depend
	/// on the screen size.
	/// </summary>
	public static int VIDEO_WIDTH;
	public static int VIDEO_HEIGHT;
	public static int VIDEO_FRAME_RATE;
	public static int VIDEO_BITRATE;
	public static string VIDEO_PATH;
	public static string VIDEO_NAME;

	//In App Product Key
	private const string IAPID_ALL_AM = "com.example.pet_animalselfie.unlockall";
	private const string IAPID_PACK_MAKEUP_AM = "com.example.pet_animalselfie.makeup";
	private const string IAPID_PACK_FILTER_AM = "com.example.pet_animalselfie.filters";
	private const string IAPID_PACK_DECORATION_AM = "com.example.pet_animalselfie.decorations";
	private const string IAPID_PACK_NOADS_AM = "com.example.pet_animalselfie.noads";

	private const string IAPID_ALL_GP = "com.example.pet_animal_selfie.unlockall";
	private const string IAPID_PACK_MAKEUP_GP = "com.example.pet_animal_selfie.makeup";
	private const string IAPID_PACK_FILTER_GP = "com.example.pet_animal_selfie.filters";
	private const string IAPID_PACK_DECORATION_GP = "com.example.pet_animal_selfie.decorations";
	private const string IAPID_PACK_NOADS_GP = "com.example.pet_animal_selfie.noads";

	/// <summary>
	/// Compared in GetIAPID with the platformCode static read from the Android IAP manager object;
	/// on a match the _GP ids are returned, otherwise the _AM ids.
	/// </summary>
	private const int PLATFORM_CODE_GOOGLE_PLAY = 32;

	//Goods Store Key and iap item key
	public const string GOODS_STORE_KEY = "Goods";
	public const string IAP_ITEM_ALL_KEY = "IAPID_ALL";
	public const string IAP_ITEM_MAKEUP_KEY = "IAPID_MAKEUP";
	public const string IAP_ITEM_FILTER_KEY = "IAPID_FILTER";
	public const string IAP_ITEM_DECORATION_KEY = "IAPID_DECORATION";
	public const string IAP_ITEM_NOADS_KEY = "IAPID_NOADS";

	/// <summary>
	/// Runs once, before the first use of any static member. The screen size is kept when both
	/// sides lie within 128–1920. Otherwise the height becomes 1280 and the width keeps the
	/// screen's aspect ratio using integer division: a 1440×2560 screen gives 1280 high and
	/// 1440×1280/2560 = 720 wide.
	/// </summary>
	static C() {
		VIDEO_WIDTH = Screen.width;
		VIDEO_HEIGHT = Screen.height;
		if(VIDEO_WIDTH < 128 || VIDEO_HEIGHT < 128 || VIDEO_WIDTH > 1920 || VIDEO_HEIGHT > 1920) {
			VIDEO_HEIGHT = 1280;
			VIDEO_WIDTH = Screen.width * VIDEO_HEIGHT / Screen.height;
		}

		VIDEO_FRAME_RATE = 30;
		VIDEO_BITRATE = 3000;//3Mbps
		VIDEO_PATH = Application.persistentDataPath;
		VIDEO_NAME = "pm_";
	}

	public static string GetWindowPrefab(string name) {
		return PathCombine(POPUP_WINDOW_PREFAB_ROOT, name);
	}

	public static string GetStoryData(string path) {
		return PathCombine(STORY_DATA_ROOT, path);
	}

	public static string GetStoryTexPath(string storyName, string imgName) {
		return PathCombine(PathCombine(STORY_TEXTURE_ROOT, storyName), imgName);
	}

	/// <returns>The random B G M.</returns>
	public static string GetRandomBGM() {
		// Random.Range with int arguments excludes the upper bound, so index runs from 0 to 17 and
		// stays inside the array.
		int index = UnityEngine.Random.Range(0, bgms.Length);
		return FILTER_AUDIO_ROOT + bgms[index];
	}

	/// <returns>The random V ose.</returns>
	public static string GetRandomVOselfie() {
		int[] selfieVoIndex = new int[]{ 0, 1, 2, 3, 4, 5, 6, 7 };
		string voicePath = string.Empty;
		// Speaks only when the counter is a multiple of four. The first call (count 0) returns a
		// path, the next three return empty strings, and the fifth returns a path again.
		if(selfieVoCount % 4 == 0) {
			int index = UnityEngine.Random.Range(0, selfieVoIndex.Length);
			voicePath = commonVOs[selfieVoIndex[index]];
		} else
			voicePath = string.Empty;

		// Incremented on every call, whether or not a voice was chosen, so silent calls also
		// advance the cadence.
		selfieVoCount++;

		if(string.IsNullOrEmpty(voicePath))
			return string.Empty;
		else
			return "Audios/VoiceOver/Common/" + voicePath;

	}
	/// <returns>The B G m.</returns>
	/// <param name="index">Index.</param>
	public static string GetBGM(int index) {
		// No range check: index must be 0–9 for bgms2, or the array access throws
		// IndexOutOfRangeException.
		return FILTER_AUDIO_ROOT + bgms2[index];
	}

	/// <returns>The open mouth filter voice.</returns>
	/// <param name="index">Index.</param>
	public static string GetOpenMouthFilterVoice(int index) {
		// Index must be 0–9. Index 0 gives "Audios/VoiceOver/Filter/filter1 open"; index 2 holds
		// an empty entry, so string.Empty comes back instead of a path.
		string voicePath = openMouthFilterVOs[index];
		if(string.IsNullOrEmpty(voicePath))
			return string.Empty;
		else
			return "Audios/VoiceOver/Filter/" + voicePath;

	}

	/// <returns>The close mouth filter voice.</returns>
	/// <param name="index">Index.</param>
	public static string GetCloseMouthFilterVoice(int index) {
		// Same lookup on the close array: index 2 gives "Audios/VoiceOver/Filter/filter3 close",
		// while index 0 gives string.Empty.
		string voicePath = closeMouthFilterVOs[index];
		if(string.IsNullOrEmpty(voicePath))
			return string.Empty;
		else
			return "Audios/VoiceOver/Filter/" + voicePath;

	}

	/// <returns>The random V oedit.</returns>
	public static string GetRandomVOedit() {
		int[] editVoIndex = new int[]{ 0, 2, 5 };
		string voicePath = string.Empty;
		// Same every-fourth-call cadence as the selfie picker, but counted on editVoCount and
		// choosing only among commonVOs entries 0, 2 and 5.
		if(editVoCount % 4 == 0) {
			int index = UnityEngine.Random.Range(0, editVoIndex.Length);
			voicePath = commonVOs[editVoIndex[index]];
		} else
			voicePath = string.Empty;

		editVoCount++;

		if(string.IsNullOrEmpty(voicePath))
			return string.Empty;
		else
			return "Audios/VoiceOver/Common/" + voicePath;
	}

	/// <returns>The comic voice over.</returns>
	/// <param name="comicName">Comic name.</param>
	public static string GetComicVoiceOver(string comicName) {
		// Plain concatenation on a root that ends in a slash: comic name "A" gives
		// "Audios/VoiceOver/Comics/comic_A".
		return COMIC_VOICOVER_ROOT + "comic_" + comicName;
	}

	/// <returns>The filter audio path.</returns>
	public static string GetFilterAudioPath(string audioName) {
		// Replace strips every ".mp3" from the joined path, so "song.mp3" becomes
		// "Audios/FilterBGM/song"; a name without the extension passes through unchanged.
		return PathCombine(FILTER_AUDIO_ROOT, audioName).Replace(".mp3", "");
	}

	/// <returns>The S F X audio path.</returns>
	/// <param name="audioName">Audio name.</param>
	public static string GetSFXAudioPath(string audioName) {
		return PathCombine(SFX_AUDIO_ROOT, audioName).Replace(".mp3", "");
	}

	/// <returns>The voice over audio path.</returns>
	/// <param name="audioName">Audio name.</param>
	public static string GetVoiceOverAudioPath(string audioName) {
		return PathCombine(VOICEOVER_AUDIO_ROOT, audioName).Replace(".mp3", "");
	}

	/// <returns>The audio streaming path.</returns>
	public static string GetAudioStreamingPath(string name) {
		// Expects a name without an extension, since .mp3 is appended; the resulting path is also
		// written to the log.
		var path = PathCombine(AUDIO_STREAMING_ROOT, name) + ".mp3";
		Log.d("Stream Audio:" + path);
		return path;
	}

	/// <returns>The name of the texture.</returns>
	public static string GetTextureName(string key) {

		// Created on demand so the returned path can be written to at once; CreateDirectory also
		// creates any missing parent folders.
		if(!Directory.Exists(TEXTURE_CACHED_ROOT)) {
			Directory.CreateDirectory(TEXTURE_CACHED_ROOT);
		}

		// A fresh GUID keeps each call's name unique: key "Photo" gives a file named Photo__,
		// followed by the 36-character GUID and .png, inside the texture cache.
		return PathCombine(TEXTURE_CACHED_ROOT, key + "__" + Guid.NewGuid() + ".png");
	}

	/// <returns>The material path.</returns>
	public static string GetMaterialPath(string matName) {
		return PathCombine(MATERIAL_ROOT, matName);
	}

	/// <returns>The decorate mat path.</returns>
	public static string GetDecorateMatPath(string matName) {
		return PathCombine(DECORATE_MATERIAL_ROOT, matName);
	}

	/// <returns>The blend tex.</returns>
	public static string GetBlendTex(string texName) {
		return PathCombine(BLEND_ROOT, texName);
	}

	/// <returns>The name of the particle.</returns>
	public static string GetParticleName(string goName) {
		return PathCombine(FILTER_PARTICLE_ROOT, goName);
	}

	/// <returns>The decorate tex path.</returns>
	public static string GetDecorateTexPath(string resName, string partName) {
		return PathCombine(DECORATE_TEX_ROOT, resName + "/" + partName);
	}

	public static string GetDecorateSpineData(string spineName, string assetName) {
		return PathCombine(DECORATE_SPINE_ROOT, spineName + "/" + assetName);
	}

	/// <returns>The sticker tex path.</returns>
	public static string GetStickerPath(string stickerName) {
		return PathCombine(STICKER_TEX_ROOT, stickerName);
	}

	/// <returns>The prefab path.</returns>
	public static string GetPrefabPath(string prefabName) {
		return PathCombine(PREFAB_ROOT, prefabName);
	}

	/// <returns>The movie file path.</returns>
	public static string GetVideoFilePath() {
		// Ensures the folder exists before the path is handed out, as GetTextureName does for
		// textures.
		if(!Directory.Exists(VIDEO_PATH)) {
			Directory.CreateDirectory(VIDEO_PATH);
		}

		return PathCombine(VIDEO_PATH, GetVideoFileName());
	}

	/// <returns>The video file name.</returns>
	public static string GetVideoFileName() {
		// The name is VIDEO_NAME, then day, month, two-digit year, a dash, the hour on the 12-hour
		// clock, minutes, seconds and milliseconds, then .mp4.
		return VIDEO_NAME + DateTime.Now.ToString("ddMMyy-hhmmss.fff") + ".mp4";
	}

	/// <returns>The I APID.</returns>
	/// <param name="key">Key.</param>
	public static string GetIAPID(string key) {
		// Outside Android no id is looked up, and the method falls through to string.Empty.
		if (Application.platform == RuntimePlatform.Android) {
			AndroidJavaClass javaObj = AndroidHelper.getIapManagerAndroidObject ();
			// Read from the Java IAP manager object on every call; this value alone decides which
			// id set is returned.
			int platfromCode = javaObj.GetStatic<int> ("platformCode");
			if (platfromCode == PLATFORM_CODE_GOOGLE_PLAY) {
				switch (key) {
				case C.IAP_ITEM_ALL_KEY:
					return C.IAPID_ALL_GP;
				case C.IAP_ITEM_MAKEUP_KEY:
					return C.IAPID_PACK_MAKEUP_GP;
				case C.IAP_ITEM_FILTER_KEY:
					return C.IAPID_PACK_FILTER_GP;
				case C.IAP_ITEM_DECORATION_KEY:
					return C.IAPID_PACK_DECORATION_GP;
				case C.IAP_ITEM_NOADS_KEY:
					return C.IAPID_PACK_NOADS_GP;
				}
			} else {
				switch (key) {
				case C.IAP_ITEM_ALL_KEY:
					return C.IAPID_ALL_AM;
				case C.IAP_ITEM_MAKEUP_KEY:
					return C.IAPID_PACK_MAKEUP_AM;
				case C.IAP_ITEM_FILTER_KEY:
					return C.IAPID_PACK_FILTER_AM;
				case C.IAP_ITEM_DECORATION_KEY:
					return C.IAPID_PACK_DECORATION_AM;
				case C.IAP_ITEM_NOADS_KEY:
					return C.IAPID_PACK_NOADS_AM;
				}
			}
		}

		// Reached on non-Android platforms and for any key other than the five IAP_ITEM keys.
		return string.Empty;
	}

	/// <summary>
	/// The height of the ad area.
	/// </summary>
	public static float AdAreaHeight {
		get {
			// 0 once the no-ads purchase is recorded; otherwise 190 for devices whose model name
			// contains "iPad", and 188 for all others.
			if (PluginManager.Instance.IsAdRemovedByIAP) {
				return 0;
			} else {
				if (SystemInfo.deviceModel.Contains ("iPad")) {
					return 190f;
				} else {
					return 188f;
				}
			}
		}
	}

	/// <returns>The combine.</returns>
	private static string PathCombine(string a, string b) {
		// Path.Combine throws ArgumentNullException on a null part, so nulls become empty strings
		// instead: a null name under "Prefabs/" yields "Prefabs/".
		if(a == null)
			a = string.Empty;
		if(b == null)
			b = string.Empty;

		return Path.Combine(a, b);
	}

	/// <summary>
	/// Builds a newline-separated listing of every file under root, recursively. The root's own
	/// files come first, then each subdirectory's listing in turn. A missing root yields an empty
	/// string, and directories themselves are never listed.
	/// </summary>
	public static string PrintDir(string root) {

		string listing = string.Empty;

		if (Directory.Exists (root)) {
			string[] files = Directory.GetFiles (root);
			string[] dirs = Directory.GetDirectories (root);
			foreach (string f in files) {
				listing += f + "\n";
			}

			foreach (var d in dirs) {
				listing += PrintDir (d);
			}
		} 
		return listing;
	}
}
