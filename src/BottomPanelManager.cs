/*
 * Slides this bottom panel between a stored show height and a fixed hidden height each time the
 * user taps somewhere no UI element is under the pointer. Hiding also hides the edit scene's edit
 * panel and shows a separate button that brings the panel back. Update and that button both route
 * through BottomPanelStateChange, which keeps isHide and curTime in step with the tween it starts.
 * TimeAdd, run once a second, shares the same two fields. originalY has to be set through
 * SetOriginalYPos before a show tween is useful, because it is the tween target.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections.Generic;

public class BottomPanelManager :  UGUIBehaviour {

	private bool isHide;
	private float originalY;
	public static BottomPanelManager _instance;
	public Button bottomPanelCheck ;
	private float hideTime;
	private float curTime ;
	private PhotoEditSceneScript editScene ;




	// Use this for initialization

	void Awake(){
		isHide = false;
		hideTime = C.SHOW_TIME;
		_instance = this;
	}
	void Start () {
		editScene = FindObjectOfType<PhotoEditSceneScript> ();
		// Puts the panel one panel-width along x at the stored Y; originalY is still 0 here unless
		// SetOriginalYPos has already run.
		rectTransform.anchoredPosition = new Vector2(rectTransform.sizeDelta.x,originalY);
		// Runs TimeAdd at once and then every second; each run counts one second toward hideTime.
		InvokeRepeating ("TimeAdd", 0, 1);
		if(bottomPanelCheck != null){
			bottomPanelCheck.gameObject.SetActive (false);
		}
	
	}

	public void SetOriginalYPos(float y){
		originalY =	y;
	}

	
	// Update is called once per frame
	void Update () {
		// Taps that hit any UI raycast target are ignored, so pressing buttons on the panel does
		// not toggle it.
		if(Input.GetMouseButtonDown(0) && !CheckOnUGUI()){
			if(isHide){
				BottomPanelStateChange (true);
				isHide = false;
				curTime = 0;
			}
			else{
				BottomPanelStateChange (false);
				isHide = true;
				curTime = 0;
			}
		}	
	}

	private void BottomPanelStateChange(bool up){
		if(up){
			if(editScene != null){
				editScene.SetEditPanel (true);
			}
			curTime = 0;
			rectTransform.DOAnchorPosY (originalY, 0.5f);
			isHide = false;
			if(bottomPanelCheck != null){
				bottomPanelCheck.gameObject.SetActive (false);
			}

		}else{
			if(bottomPanelCheck != null){
				bottomPanelCheck.gameObject.SetActive (true);
				// AddOnClickAction clears the earlier listener, so one stays however often the
				// panel hides.
				bottomPanelCheck.AddOnClickAction (delegate() {
					this.BottomPanelStateChange (true);
					this.isHide = false;
					this.curTime = 0;
				});
			}
			if(editScene != null){
				editScene.SetEditPanel (false);
			}
			// The hidden height is the fixed value -21, reached in 1 second, while showing takes
			// 0.5 seconds.
			rectTransform.DOAnchorPosY (-21f, 1f);
			isHide = true;
		}
	}

	public void TimeAdd(){
		
		// When the counter reaches hideTime, only the flag changes and the panel does not move, so
		// the next tap shows the panel instead of hiding it.
		if(curTime >= hideTime){
			curTime = 0;
			isHide = true;
		}
		curTime++;
	}

	public bool CheckOnUGUI(){
		// Any hit from raycasting every UI raycaster at the mouse position counts as being over
		// UI.
		PointerEventData pointerEvenData = new PointerEventData (EventSystem.current);
		pointerEvenData.pressPosition = Input.mousePosition;
		pointerEvenData.position = Input.mousePosition;
		List<RaycastResult> results = new List<RaycastResult>();
		EventSystem.current.RaycastAll(pointerEvenData,results);
		if(results.Count>0){
			return true;
		}
		return false;

	}
}
