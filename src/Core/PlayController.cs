/*
 * Runs one play screen of the algebra game. Awake builds the level controller, action manager,
 * tutorial manager and win menu, loads the level named by the profile context and lays out the
 * replay, undo and hint buttons. Update handles button clicks and steps the level. OnGUI both
 * draws and moves the state machine along: Play becomes WaitingNext on a win, then AnimNext on a
 * click near the X card or after two seconds, then MenuScore once progress is recorded. A click in
 * MenuScore then opens the next level or the chapter victory scene. While the tutorial manager is
 * blocking, state updates, fixed steps and most drawing are skipped, but the tutorial itself keeps
 * running.
 */
using System;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Audio;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.EquationDecoder;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Progression;
using TalreLin.Algebra.Core.Rules;
using TalreLin.Algebra.Core.Tutorials;
using TalreLin.Algebra.Menus;
using TalreLin.Algebra.Menus.Levels;
using TalreLin.Algebra.Menus.Victory;
using TalreLin.Algebra.Utilities;
using TalreLin.AccountServices.Storage;
using UnityEngine;
using UnityEngine.Serialization;
using Zenject;
using Resources = UnityEngine.Resources;
using Screen = UnityEngine.Screen;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.Core
{
	public class PlayController : Menu
	{
		/// <summary>
		/// Zenject-injected services. Awake already passes equationCardBank and mouseController to
		/// the level controller, so they must be set before it runs.
		/// </summary>
		[Inject] Progression.ProgressionManager progression;
		[Inject] DataStorageManager dataStorageManager;
		[Inject] LevelBank levelBank;
		[Inject] LevelBundleManager levelBundleManager;
		[Inject] ChapterManager chapterManager;
		[Inject] EquationCardBank equationCardBank;
		[Inject] MouseController mouseController;		
		
		public LevelBank LevelBank { get{ return levelBank; } }
		
		/// <summary>
		/// Kept static, so they outlive this controller. With dragonBottomText they decide whether
		/// ShowCurrentDragonOnDesk must reload the dragon image; -1 means nothing has been loaded
		/// yet.
		/// </summary>
		private static int DragonLastChapter = -1;
		private static int DragonLastIdx = -1;
		
		public enum State
		{
			AskLevelFile, // Initial state: Demande le fichier de niveau qui doit etre charge
			SeeText, // Attente d'un clic pour passer a la suite
			Play, // Un niveau joue en attenant le joueur
			ResetLevel, // Doit etre reinitialise
			WaitingNext, // Victoire et fond blanc | L'instant entre win et clique pour sortir
			AnimNext, // Anim de sortie du niveau
			MenuScore // Affichage du menu au choix
		}
		
		/// <summary>
		/// Set in Awake, so it holds the most recently awakened controller.
		/// </summary>
		public static PlayController instance;
		
		public ActionManager   actionManager;
		
		/// <summary>
		/// Position of the current level in LevelBank order. It picks the next level and is shown
		/// as index + 1 beside the dragon.
		/// </summary>
		[FormerlySerializedAs("m_CurrentLevelIdx")] public int currentLevelIndex;
		
		private MthTutoMgr  tutorialManager;
		
		private WinMenu     winMenu;
		
		LevelController     levelController;
		
		/// <summary>
		/// Holds the star count; ComputeResult fills it from the level controller when the win is
		/// confirmed.
		/// </summary>
		public LevelResult	levelResult;
		
		[FormerlySerializedAs("m_State")] public State state;
		
		/// <summary>
		/// Time.time at which the X highlight started. WaitingNext moves on by itself two seconds
		/// after this.
		/// </summary>
		[FormerlySerializedAs("m_TimeWon")] public float timeWon = 0.0f;
		
		private GameObject background;
		
		private Texture2D	dragonBottomText = null;
		
		/// <summary>
		/// Set by ShowCurrentDragonOnDesk and cleared once the score menu draws, so the dragon is
		/// hidden behind the win menu.
		/// </summary>
		private bool		drawDragonBottom = false;
		
		/// <summary>
		/// actionAnimX highlights the X card after a win. The win sub-level animation is chosen per
		/// level from bestSolution. The explosion is created in Start and plays on the score menu.
		/// </summary>
		private ActionAnimX					actionAnimX					= null;
		private ActionAnimWinSubLevel       actionAnimWinSubLevel       = null;
		private ActionAnimExplosion         actionAnimExplosion			= null;		
		
		[FormerlySerializedAs("m_TexButtonReplay")] public Texture2D replayButtonText = null;
		[FormerlySerializedAs("m_TexButtonUndo")] public  Texture2D undoButtonText   = null;
		[FormerlySerializedAs("m_TexButtonHint")] public Texture2D  hintButtonText   = null;
		[FormerlySerializedAs("m_DoShowUndo")] public bool          showUndo          = true;
		
		[FormerlySerializedAs("m_RButtonReplay")] public Rect replayButtonRect;
		[FormerlySerializedAs("m_RButtonUndo")] public Rect undoButtonRect;
		[FormerlySerializedAs("m_RButtonHint")] public Rect hintButtonRect;
		
		/// <summary>
		/// Set false when the win menu opens, so the first click that leaves the score menu flushes
		/// card textures and unused assets only once.
		/// </summary>
		private bool hasCleanedMemory = true;

		/// <summary>
		/// When true, AnimNext goes on without waiting for the win animation to finish.
		/// </summary>
		private bool usedCheatToWin;
		//-------------------------------------------------------------------------------------
		void Awake()
		{
			instance 				= this;
			logger.SetLevel(TalreLin.Algebra.Utilities.Log.Level.Error);
			actionManager 			= new ActionManager();
			tutorialManager			= new MthTutoMgr();			
			// The level controller shares this action manager and tutorial manager, and
			// levelResult reads its outcome from the same controller.
			levelController			= new LevelController(appStatusManager, equationCardBank, fontManager, mouseController, actionManager, tutorialManager);
			levelResult				= new LevelResult(levelController);			
			winMenu					= new WinMenu(textManager, fontManager);
			background = GameObject.Find("Fond");
			
			currentLevelIndex 		= 0;
			actionAnimX				= new ActionAnimX();
			
			// If no usable level name is given, nothing loads and state keeps its default,
			// AskLevelFile.
			LoadGameLevel(ProfileContext.Instance.LevelToLoad);
			actionAnimX.EndAction();
			ShowLevelBackground();
			ShowCurrentDragonOnDesk();			
			CreateBackButton(null);

			// Button size in iPad reference pixels: 48, or 72 (48 * 1.5) on small screens.
			int extraScaleResizeReplay = 48;
			if (appStatusManager.screen == AppStatusManager.Screen.Small)
				extraScaleResizeReplay = (int)(extraScaleResizeReplay * 1.5);
			
			// Replay sits at the top right, 10 reference pixels from the edge; after adapting to
			// the screen its y is reset to a fifth of its own height.
			replayButtonRect		= GUIUtility.AdaptToScreenResolutionBasedOnWidth( new Rect( GUIUtility.IpadScreen.x - extraScaleResizeReplay - 10, 10, extraScaleResizeReplay ,extraScaleResizeReplay) );
			replayButtonRect.y 		= replayButtonRect.height / 5;
			// Undo is copied from replay and moved left by 1.2 widths, and hint another 1.2
			// widths. With an adapted width of 48, undo starts 57.6 px and hint 115.2 px left of
			// replay.
			undoButtonRect			= replayButtonRect;
			undoButtonRect.x		-= undoButtonRect.width * 1.2f;
			showUndo				= true;
			hintButtonRect			= undoButtonRect;
			hintButtonRect.x		-= hintButtonRect.width * 1.2f;
			
			mouseController.AdaptToScreen();

			DebugManager.Clear();
		}

		public void Start()
		{
			replayButtonText 	= (Texture2D)Resources.Load("Images/Fx/BTN04");
			undoButtonText 		= (Texture2D)Resources.Load("Images/Fx/BTNUndo");
			hintButtonText 		= (Texture2D)Resources.Load("Images/Fx/BTN05");
			
			actionAnimExplosion = new ActionAnimExplosion(appStatusManager);
			
			// Preloads explosion steps 0 to 4 so the score menu does not load them mid-animation.
			for(int i = 0; i < 5; ++i)
				actionAnimExplosion.DoLoad(i);

			// FindChapterMusic throws for any chapter id outside 0 to 4.
			AudioManager.PlayMusic(FindChapterMusic(chapterManager.currentChapterId), 1);
			
			// Levels with no bestSolution use the simple win animation built on the level
			// controller; the others use the one built on levelResult. StartNewLevel makes the
			// same choice again for each new level.
			if( levelController.levelPrototype.bestSolution == null )
				actionAnimWinSubLevel	= new ActionAnimWinSubLevel1(levelController);
			else
				actionAnimWinSubLevel	= new ActionAnimWinSubLevel3(textManager, levelResult);
		}

		private AudioClip FindChapterMusic(int _ChapterCurrentID)
		{
			string musicFileName;
			
			// Chapters 0 and 4 share the same loop. Any other id throws, as does a clip missing
			// from Resources under "Sons/".
			switch(_ChapterCurrentID)
			{
				case 0: musicFileName = "SndLoop_Game_WhilePlaying"; break;
					
				case 1: musicFileName = "SndLoop_Game_WhilePlaying_v2"; break;
					
				case 2: musicFileName = "SndLoop_Game_WhilePlaying_v3"; break;

				case 3: musicFileName = "SndLoop_Game_WhilePlaying_v4"; break;

				case 4: musicFileName = "SndLoop_Game_WhilePlaying"; break;
					
			   default:  throw new Exception("Unkown current chapter " + _ChapterCurrentID);
			}
			
			string path = "Sons/" + musicFileName;
			
			AudioClip clip = (AudioClip)Resources.Load(path);
			
			if(clip == null)			
				throw new Exception("Sound resource " + path + " not found");
			
			return(clip);
		}
		
		//--------------------------------------------------------------------------------------------------------
		private void LoadGameLevel(string levelName)
		{
			// A null name means no level was requested, so play stays in its default state.
			if (levelName == null)
			{
				logger.Debug("LevelName = null");
				return;
			}

			// Keeps only the text after the last '/', so "Levels/abc" gives "abc". With no slash,
			// LastIndexOf returns -1 and the whole string is used.
			var slashIndex = levelName.LastIndexOf("/");
			var decodedLevelName = levelName.Substring(slashIndex + 1);

			// Empty names and names starting with '.' are ignored.
			if (decodedLevelName != "" && decodedLevelName[0] != '.')
			{
				LevelBank.LoadLevelById(decodedLevelName);
				CardPrototypeBank.FlushAllTexture();
				levelController.Start(LevelBank.levelDebug);
				gamingStatsManager.NotifyLevelStart(levelController);
				state = State.Play;
				// The index comes from the bank's own ordering, so later next-level steps follow
				// LevelBank order.
				currentLevelIndex = LevelBank.FindLevelIdx(decodedLevelName);
			}
		}
		
		//-------------------------------------------------------------------------------------
		void Update () 
		{			
			// The mouse is updated first so that the button checks and the level both see this
			// frame's event.
			mouseController.Update();

			HandleGUIButtonClicks();

			if (LeavingScene())
				return;
			
			// While the tutorial blocks, the level is frozen.
			if (!tutorialManager.IsBlocking())
				StateUpdate();

			// The tutorial also updates on the frame a drag ends, so it can react to the move just
			// made.
			if (tutorialManager.IsBlocking() || mouseController.m_CurrentEvt.m_Type == MouseController.Type.DragEnd)
				tutorialManager.Update();
		}
		//-------------------------------------------------------------------------------------
		private void StateUpdate()
		{
			// Play and WaitingNext step the level and stop there. Only MenuScore goes on to the
			// click handling below, and every other state does nothing here.
			switch( state )
			{
				case State.Play: levelController.Update(); return;

				case State.WaitingNext:
					levelController.Update();
				return;

				case State.MenuScore:
				break;

				case State.AskLevelFile:
				case State.SeeText:
				case State.ResetLevel:
				case State.AnimNext:
				default:
				return;
			}

			// Once the win menu has finished, a release anywhere on screen leaves the score menu.
			if (winMenu.HasFinished() && MouseFinger.TestButtonUp(new Rect(0, 0, Screen.width, Screen.height)))
			{
				if (actionAnimExplosion != null && !hasCleanedMemory)
				{
					CardPrototypeBank.FlushAllTexture();
					Resources.UnloadUnusedAssets();
					hasCleanedMemory = true;
				}

				// A release on back or replay closes the menu without advancing;
				// HandleGUIButtonClicks deals with those buttons.
				bool clickedBackButton 	= MouseFinger.TestButtonUp(backButtonRect);
				bool clickedReplayButton 	= MouseFinger.TestButtonUp(replayButtonRect);
				
				winMenu.Close();
				
				// Dims the background to half grey at half alpha for the next level.
				background.GetComponent<LegacyGUIElements.GUITexture>().color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
				
				if( !clickedBackButton && !clickedReplayButton )
				{
					// With 10 levels, index 9 gives next = 10 >= 10, so the chapter's victory
					// scene loads instead of a level.
					int next = currentLevelIndex + 1;
					if( next >= LevelBank.NbLevels() )
					{
						StartNextChapter();
					}
					else
						StartNewLevel(next);
				}
			}
		}
		//----------------------------------------------------------------
		void StartNextChapter()
		{
			MarkChapterComplete(chapterManager.currentChapterId, true);

			// Chapter 0 leads to "ScVictory1".
			var nextScene = "ScVictory" + (chapterManager.currentChapterId + 1);
			
			LoadScene(nextScene);
		}
		
		/// <summary>
		/// Flags the chapter's last level as won, lets the bundle unlock the following chapter and
		/// saves. The current island moves on only when asked: AnimNext passes false, and
		/// StartNextChapter later passes true.
		/// </summary>
		private void MarkChapterComplete(int chapter, bool AdvanceToNextChapterNow)
		{
			progression.Progression.GetOrCreateBundle().GetOrCreateChapter(chapter).lastLevelWon = true;
			progression.Progression.GetOrCreateBundle().VerifyChapterUnlock(chapter + 1);
			progression.Save();
			if (AdvanceToNextChapterNow)
				ChapterMenu.SetCurrentIsland(progression.Progression.currentBundle, chapter+1);
		}
		
		public void RestartLevel()
		{
			// Only the state changes here; the OnGUI ResetLevel case restarts the level controller
			// and returns to Play.
			state = State.ResetLevel;
			actionAnimX.EndAction();
			tutorialManager.EndTuto();
			if (winMenu != null) winMenu.Close();
		}
		
		private void HandleGUIButtonClicks()
		{
			// Runs every Update before any state logic, even while the tutorial blocks. Back
			// leaves for the level menu scene numbered current island + 1.
			if (HasUserTriggeredBackButton())
			{
				gamingStatsManager.NotifyLevelQuit();
				tutorialManager.EndTuto();
				AudioManager.PlayClip2D("Sons/click_sound", 1f);
				CardPrototypeBank.FlushAllTexture();
				LoadScene("ScMenuLevel" + (ChapterMenu.GetCurrentIsland( progression.Progression.currentBundle ) + 1));
			}
			
			// Replay works in any state, including the score menu.
			if (MouseFinger.TestButtonUp(replayButtonRect))
			{
				AudioManager.PlayClip2D("Sons/click_sound", 1f);
				RestartLevel();
			}
			
			// Undo is allowed only in Play or WaitingNext with a line to undo, the same conditions
			// under which OnGUI draws its button.
			if (showUndo && (state == State.Play || state == State.WaitingNext) && levelController.cardLines.CanUndo() && MouseFinger.TestButtonUp(undoButtonRect))
			{
				gamingStatsManager.NotifyLevelUndo();
				levelController.cardLines.UndoEqtLine();
				AudioManager.PlayClip2D("Sons/click_sound", 1f);
				actionAnimX.EndAction();
				RlRuleMgr.instance.SetNonAutoMode(null);
                
				// If more lines can still be undone, the undo tutorial runs; if the first line is
				// reached, the tutorial restarts.
				if (levelController.cardLines.CanUndo())
					tutorialManager.DoUndoTuto();
				else
					tutorialManager.RestartTuto();
			}
			
			if (tutorialManager.HasHintTuto() && MouseFinger.TestButtonUp(hintButtonRect))
			{
				tutorialManager.DoHintTuto();
				AudioManager.PlayClip2D("Sons/click_sound", 1f);
			}
		}
		
		//-------------------------------------------------------------------------------------
		void FixedUpdate () 
		{
			// A blocking tutorial freezes the X animation, actions and level physics; only the
			// tutorial itself keeps stepping. FixedUpdateEnd runs after FixedUpdate.
			if (!tutorialManager.IsBlocking())
			{
				if( actionAnimX != null )
					actionAnimX.DoAction();
				actionManager.FixedUpdate();
				levelController.FixedUpdate();
				levelController.FixedUpdateEnd();
			}
			tutorialManager.FixedUpdate();
		}
		//----------------------------------------------------------------
		private void ShowLevelBackground()
		{			
			// Centres the full-screen texture: a 1024x768 screen gives (-512, -384, 1024, 768).
			Rect r = new Rect(-(Screen.width / 2), -(Screen.height / 2), Screen.width, Screen.height);	
			background.GetComponent<LegacyGUIElements.GUITexture>().pixelInset = r;
			
			// The level's own image wins. A null prototype, null image or empty image falls back
			// to the chapter's image.
			string imageName = levelController.levelPrototype?.backgroundImage == null || levelController.levelPrototype.backgroundImage == "" ? chapterManager.currentChapter.prototype.backgroundImage :
				levelController.levelPrototype.backgroundImage;

			background.GetComponent<LegacyGUIElements.GUITexture>().texture = (Texture2D)Resources.Load("Images/fond/" + imageName);
		}
		//------------------------------------------
		private void ShowCurrentDragonOnDesk()
		{
			int     LcChapter	= chapterManager.currentChapterId;
			// Level group number plus one. In chapter 1 with GetLevel returning 2, the image path
			// becomes "DragonsDemi/L2_03".
			int     LcNo 		= LevelBank.GetLevel(LevelBank.FindLevelId(currentLevelIndex)) + 1;
			
			drawDragonBottom 		= true;
			
			// The image is reloaded only when missing or when the chapter or number changed, and
			// the old texture is destroyed first.
			if( dragonBottomText == null || DragonLastChapter != LcChapter || DragonLastIdx != LcNo )
			{
				if( dragonBottomText != null )
					TextureUtility.DestroyTexture( ref dragonBottomText );
				
				TextureUtility.LoadFromBytes( ref dragonBottomText, "DragonsDemi/L" + (LcChapter+1) + "_0" + LcNo );
			}
			
			DragonLastChapter	= LcChapter;
			DragonLastIdx		= LcNo;
		}
		//-------------------------------------------------------------------------------
		void OnGUI()
		{
			if (LeavingScene())
				return;
			
			DebugManager.OnGUI(this);
			if (!tutorialManager.IsBlocking() )
			{
				if( actionAnimX != null )
					actionAnimX.OnGUI();
			}
			// Bottom-right corner of the iPad reference screen, 90 wide, with its height scaled by
			// the screen ratio.
			Rect DragonPos = GUIUtility.AdaptToScreenR(new Rect(GUIUtility.IpadScreen.x - 100, GUIUtility.IpadScreen.y - 100 / GUIUtility.GetScreenRefRatio(), 90, 90/GUIUtility.GetScreenRefRatio()));
			
			if (drawDragonBottom)
			{
				GUI.DrawTexture (DragonPos, dragonBottomText, ScaleMode.ScaleToFit);
				
				// Swaps in the tutorial font skin only to draw the level number, then restores the
				// previous skin.
				GUISkin oldSkin = GUI.skin;
				GUI.skin = fontManager.GetFontTuto(2);
				GUI.Label( DragonPos, (currentLevelIndex+1).ToString());
				GUI.skin = oldSkin;
			}
				
			// State transitions happen inside OnGUI, which Unity can call several times a frame
			// for different GUI events.
			switch( state )
			{
				case State.SeeText:
					LevelBank.levelDebug.OnGUISeeText();
				break;

				case State.Play:
					levelController.OnGUI();
					
					bool LcWon = levelController.IsWon();

					// A win counts only once the level controller is in its Waiting state.
					if( levelController.state == LevelController.State.Waiting && LcWon )
					{
						state 	= State.WaitingNext;
						Card x	= levelController.FindX(); 
						
						if( x != null )
						{
							actionAnimX.SetCard( x );
							actionAnimX.StartAction();
							timeWon = Time.time;
						}
					}
				break;
					
				case State.WaitingNext:
					levelController.OnGUI();
					
					// If an undo makes the level no longer won, the highlight ends and play
					// returns to Play.
					if( levelController.IsWon() )
					{
						actionAnimX.SetCard( levelController.FindX() );
		
						// Moves on after a Fire1 press near the X card, or on any event two
						// seconds after the win.
						if( (Input.GetButtonDown("Fire1") || Time.time > timeWon + 2f) )
						{
							Vector3 fingerPos = Input.mousePosition;
							
							fingerPos = GUIUtility.AdaptScreenToIpad(fingerPos);
							
							Card card = actionAnimX.m_Card;
							
							// The mouse y grows upward, so it is turned into a top-down y. The hit
							// test is a 100-unit radius (10000 squared) around the card rect's
							// corner: dx 80 and dy 50 give 8900, which is accepted.
							float dx = fingerPos.x - card.localRect.x;
							float dy = GUIUtility.IpadScreen.y - fingerPos.y - card.localRect.y;

							if( dx * dx + dy * dy < 10000f || Time.time > timeWon + 2f )
							{
								// Stars are computed before the sub-level animation starts, since
								// one of the animations reads levelResult.
								levelController.XParticleHide();
								actionAnimX.EndAction();
								levelResult.ComputeResult();
								actionAnimWinSubLevel.SetCard( card );
								actionAnimWinSubLevel.StartAction();
								tutorialManager.EndTuto();
								state = State.AnimNext;
							}
						}
					}
					else
					{
						actionAnimX.EndAction();
						state = State.Play;
					}
						
					
				break;
					
				case State.AnimNext:
					levelController.OnGUI();
					
					// The win sub-level animation's OnGUI returns false once it has ended.
					if (usedCheatToWin || !actionAnimWinSubLevel.OnGUI())
					{
						string levelId 		= LevelBank.FindLevelId( currentLevelIndex );
						bool   LcChangeChap = false;
						
						var level			= LevelBank.GetLevel(levelId);
						int         LcNextLvl		= level;
						
						string nextLevelId		= null;
						// On the last level there is no next id, so LcNextLvl equals the current
						// group and no chapter change is seen.
						if (currentLevelIndex+1 < LevelBank.NbLevels())
						{
							nextLevelId = LevelBank.FindLevelId(currentLevelIndex + 1);
							LcNextLvl  = LevelBank.GetLevel(nextLevelId);
						}
						
						LcChangeChap = level != LcNextLvl;
						
						var bundleLevel    = progression.Progression.GetOrCreateBundle().GetOrCreateChapter(chapterManager.currentChapterId).GetOrCreateLevel(levelId);
						bool needsPersisting = false;
						// The record only improves: a level that is not yet won, or that now has
						// more stars, is updated. For example, 3 stars replace 2, but 1 star does
						// not replace 2.
						if (bundleLevel.LockState != LockState.Won || bundleLevel.stars < levelResult.starCount)
						{
							bundleLevel.LockState = LockState.Won;
							bundleLevel.stars     = levelResult.starCount;
							progression.Save();
							needsPersisting = true;
						}

						logger.Info("Won {0} {1}", levelId, bundleLevel);
                        
						if( nextLevelId != null )
						{
							var    nextBundleLevel = progression.Progression.GetOrCreateBundle().GetOrCreateChapter(chapterManager.currentChapterId).GetOrCreateLevel(nextLevelId);
							// Only a Locked next level is opened; Opened or Won levels stay as
							// they are.
							if (nextBundleLevel.LockState == LockState.Locked)
							{
								nextBundleLevel.LockState = LockState.Opened;
								logger.Info("Unlock {0} {1}", nextLevelId, nextBundleLevel);
								needsPersisting = true;
							}
						}
						
						// With the current group at 2, a next level in group 3 gives step 3 and a
						// next level in group 2 gives 2 + 1 = 3.
						if( LcChangeChap )
							actionAnimExplosion.m_KneuStep = LcNextLvl;
						else
							actionAnimExplosion.m_KneuStep = LcNextLvl+1;
					
						actionAnimExplosion.m_DoTransform 	= LcChangeChap;
						actionAnimExplosion.StartAction();

						state = State.MenuScore;
						gamingStatsManager.NotifyLevelEnd(levelResult);
						winMenu.Open();
						// Lets the next score-menu exit click free memory once.
						hasCleanedMemory = false;

						// On the last level, MarkChapterComplete saves without moving the island;
						// otherwise progress is saved directly. Storage is persisted only if
						// something changed.
						if (currentLevelIndex+1 == LevelBank.NbLevels())
						{
							MarkChapterComplete(chapterManager.currentChapterId, false);
							needsPersisting = true;
						}
						else
						{
							progression.Save();							
						}

						if (needsPersisting)
							dataStorageManager.PersistChanges();
					}
				break;
					
				// Reloads the current level from levelDebug and refreshes the dragon before play
				// resumes.
				case State.ResetLevel:
					ShowCurrentDragonOnDesk();
					DebugManager.Clear();
					
					gamingStatsManager.NotifyLevelReset(levelResult);
					
					levelController.Start(LevelBank.levelDebug);
					state = State.Play;
				break;
					
				case State.MenuScore:
					// Hides the dragon while the win menu and explosion draw.
					drawDragonBottom = false;
					winMenu.OnGUI();
					actionAnimExplosion.OnGUI();
				break;
			}
			
			if (!tutorialManager.IsBlocking())
			{
				actionManager.OnGUI();
			}
			
			if (!tutorialManager.IsBlocking())
			{
				DrawBackButton();
				
				if (replayButtonText != null)
					GUI.DrawTexture(replayButtonRect, replayButtonText);
				
				if (state == State.Play || state == State.WaitingNext)
				{
					if (showUndo && undoButtonText != null && levelController.cardLines.CanUndo())
						GUI.DrawTexture(undoButtonRect, undoButtonText);
					
					if (tutorialManager.HasHintTuto() && hintButtonText != null)
						GUI.DrawTexture(hintButtonRect, hintButtonText);
				}
			}

			// The tutorial draws last, so it sits on top of everything else.
			tutorialManager.OnGUI();
		}
		//-------------------------------------------------------------------------------
		private void StartNewLevel(int which)
		{
			DebugManager.Clear();
			
			string levelId = LevelBank.FindLevelId( which );
			
			// Loads the level and sets the index before the background and dragon, because
			// ShowCurrentDragonOnDesk reads currentLevelIndex.
			LevelBank.LoadLevelById( levelId );
			levelController.Start( LevelBank.levelDebug );
			currentLevelIndex = which;			
			ShowLevelBackground();
			ShowCurrentDragonOnDesk();
			gamingStatsManager.NotifyLevelStart(levelController);
			state = State.Play;
			tutorialManager.EndTuto();
			
			// The win animation depends on the level, so it is chosen again.
			if( levelController.levelPrototype.bestSolution == null )
				actionAnimWinSubLevel	= new ActionAnimWinSubLevel1(levelController);
			else
				actionAnimWinSubLevel	= new ActionAnimWinSubLevel3(textManager, levelResult);
		}
		//-------------------------------------------------------------------------------
		void OnDestroy()
		{	
			// Frees the dragon texture. The static chapter and number stay set, but a new
			// controller starts with no texture and so reloads it.
			if( dragonBottomText != null )
				TextureUtility.DestroyTexture(ref dragonBottomText);
			
			actionAnimExplosion?.EndAction();
			actionManager.Dispose();
		}
	}
}
