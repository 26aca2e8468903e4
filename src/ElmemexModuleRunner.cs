/*
 * Hosts a native game module in a Unity scene; Awake builds the module, texture, CRT helper,
 * pinned PCM buffers and game settings, setting _init only if module creation succeeded. Each
 * Update builds two pad states from keyboard or controllers, feeds them in, steps and renders the
 * module, copies its frame into _texture and queues a sixtieth of a second of sound. It also
 * tracks game state for the high score and achievement flags for a trophy. Public methods gate
 * input, set volume, pause and bind the output texture, and OnDestroy releases what Awake
 * allocated.
 */
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;
using ELMEMEX;

namespace LORNEREX
{
    public class ElmemexModuleRunner : MonoBehaviour
    {
        /// <summary>
        /// Holds the previous frame's game state so Update can detect the game-over-to-demo
        /// transition.
        /// </summary>
        private ElmemexModuleImporter.GameState _oldState = ElmemexModuleImporter.GameState.GameState_Initialize;
        private bool _init = false;
        private bool _input = false;
        private bool _cheat = false;
        private long _hiScore = 0;
        private bool _oldAllClear;

        ElmemexModuleImporter.gtPad[] _pads = null;

        int _roundNo = 99;


        InputManager.PadID PadID_1p = InputManager.PadID.PAD_1;
        InputManager.PadID PadID_2p = InputManager.PadID.PAD_2;

        Texture2D _texture = null;
        byte[] _textureBuffer = null;
        Crt _crt = null;

        int _freq;
        int _channel;
        CriAtomSource _atomSource = null;
        CriAtomExVoicePool _atomVoicePool = null;
        /// <summary>
        /// Size of the PCM ring; the buffer and handle arrays are allocated with the literal 5,
        /// matching this value.
        /// </summary>
        const int _numEntries = 5;
        short[][] _soundBuffer = null;
        /// <summary>
        /// Pinned handles keep each sound buffer at a fixed address, since the player is handed raw
        /// pointers to them; OnDestroy frees them.
        /// </summary>
        System.Runtime.InteropServices.GCHandle[] _gcHandle = null;
        /// <summary>
        /// _lastEntriedIndex is the ring slot most recently handed to the player; _prepareSound
        /// counts the two start-up frames before steady refilling begins.
        /// </summary>
        int _lastEntriedIndex = 0;
        int _prepareSound = 0;

        private bool _toggleDoor;
        private bool _toggleFullPower;
        private bool _toggleSuper;
        private byte[] _saveData;

        private void Awake()
        {
            ushort ver = (ushort)ElmemexModuleImporter.gtVer.VER_200;
            // On failure Awake returns before _init is set, so Update, OnDestroy and the Attach
            // methods all do nothing afterwards.
            if( !ElmemexModuleImporter.CreateGameModule(ver) ){
                return;
            }

            _pads = new ElmemexModuleImporter.gtPad[2];

            var texInfo = ElmemexModuleImporter.getTextureInfo();
            // The module's frame is copied in raw, so the texture format is fixed to BGRA32, and
            // point filtering keeps pixels hard-edged when scaled.
            _texture = new Texture2D((int)texInfo._textureW, (int)texInfo._textureH, TextureFormat.BGRA32, false);
            _texture.filterMode = FilterMode.Point;
            _textureBuffer = new byte[ElmemexModuleImporter.getTextureSize()];

            _crt = new Crt();
            // The CRT helper gets the visible rectangle inside the texture plus the full texture
            // size.
            _crt.Initialize(texInfo._rectX, texInfo._rectY, texInfo._rectW, texInfo._rectH, (int)texInfo._textureW, (int)texInfo._textureH);


            _freq = ElmemexModuleImporter.getSoundFreq();
            _channel = ElmemexModuleImporter.getSoundChannelCount();
            _atomSource = this.gameObject.AddComponent<CriAtomSource>();
            // A raw 16-bit PCM voice pool matching the module's rate and channel count; the player
            // is bound to it by identifier and given five entry slots.
            _atomVoicePool = new CriAtomExRawPcmVoicePool(1, _channel, _freq, CriAtomExRawPcmVoicePool.RawPcmFormat.Sint16, 1234);
            _atomSource.player.SetVoicePoolIdentifier(_atomVoicePool.identifier);
            _atomSource.player.PrepareEntryPool(5, false);
            _atomSource.player.SetFormat(CriAtomEx.Format.RAW_PCM_S16);

            _soundBuffer = new short[5][];
            _gcHandle = new System.Runtime.InteropServices.GCHandle[5];
            for (int i = 0; i < 5; i++)
            {
                // Each buffer holds a sixtieth of a second of samples for all channels: at 48000
                // Hz with two channels, 48000 / 60 * 2 = 1600 shorts.
                _soundBuffer[i] = new short[_freq / 60 * _channel];
                _gcHandle[i] = System.Runtime.InteropServices.GCHandle.Alloc(_soundBuffer[i], GCHandleType.Pinned);
            }
            // Playback starts muted; EnableAudio raises the volume.
            _atomSource.player.SetVolume(0.0f);

            // Settings are added after initGameSetting and before reflectGameSetting; the language
            // setting follows the saved language.
            ElmemexModuleImporter.initGameSetting();
            if (GlobalData.Instance.GetLanguage() == LANGUAGE.JPN)
            {
                ElmemexModuleImporter.addGameSetting((int)ElmemexModuleImporter.DIPSW.DipSW_Japanese);
            }
            else
            {
                ElmemexModuleImporter.addGameSetting((int)ElmemexModuleImporter.DIPSW.DipSW_English);
            }
            ElmemexModuleImporter.addGameSetting(ElmemexModuleImporter.GameSetting_Continue.gt_Continue_Infinite);
            ElmemexModuleImporter.addGameSetting(ElmemexModuleImporter.GameSetting_Player.gt_Player_1P);
            ElmemexModuleImporter.addGameSetting(ElmemexModuleImporter.GameSetting_Bullet.gt_Bullet_Infinite);
            ElmemexModuleImporter.addGameSetting(ElmemexModuleImporter.GameSetting_Round.gt_Round_2);
            ElmemexModuleImporter.reflectGameSetting();

            // Seeding with the current status means a clear recorded before this session does not
            // count as a change on the first Update.
            _oldAllClear = ElmemexModuleImporter.getAchievementStatus((uint)ElmemexModuleImporter.BUBBLEBOBBLE_achievement.ACHIEVEMENT_ALLCLEAR_NORMALMODE) | ElmemexModuleImporter.getAchievementStatus((uint)ElmemexModuleImporter.BUBBLEBOBBLE_achievement.ACHIEVEMENT_ALLCLEAR_SPECIALMODE);

            PadID_1p = InputManager.PadID.PAD_1;
            // NUM marks player two as unassigned until a pad claims the slot in Update.
            PadID_2p = InputManager.PadID.NUM;

            _init = true;
        }

        private void OnDestroy()
        {
            if (!_init)
            {
                return;
            }

            // Handles must be freed or the buffers stay pinned; the voice pool and CRT helper are
            // released before the module itself.
            for (int i = 0; i < 5; i++)
            {
                _gcHandle[i].Free();
            }
            _atomVoicePool.Dispose();

            _crt.Terminate();

            ElmemexModuleImporter.ReleaseGameModule();
        }

        /// <summary>
        /// Keyboard path for both players, setting the same bits as the pad path: bit 0 up, 1
        /// right, 2 down, 3 left, 8 shot, 9 jump, and 24 and 25 for L1 and R1. Player two has no
        /// up, down or bit 24.
        /// </summary>
        private void InputKeyUpdate()
        {
            //P1
            if (Input.GetKey(KeyCode.H))
            {
                _pads[0]._buttons |= (1U << 24);
            }
            if (Input.GetKey(KeyCode.N))
            {
                _pads[0]._buttons |= (1U << 25);
            }

            // Up and down use GetKeyDown, so they are set only on the frame the key goes down,
            // matching the trigger check in the pad path.
            if (Input.GetKeyDown(KeyCode.W))
            {
                _pads[0]._buttons |= (1U << 0);
            }
            if (Input.GetKeyDown(KeyCode.S))
            {
                _pads[0]._buttons |= (1U << 2);
            }

            if (Input.GetKey(KeyCode.A))
            {
                _pads[0]._buttons |= (1U << 3);
            }
            if (Input.GetKey(KeyCode.D))
            {
                _pads[0]._buttons |= (1U << 1);
            }

            if (Input.GetKey(KeyCode.K) || Input.GetKey(KeyCode.U) || Input.GetKey(KeyCode.Backspace))
            {
                _pads[0]._buttons |= (1U << 8);
            }
            if (Input.GetKey(KeyCode.J) || Input.GetKey(KeyCode.I) || Input.GetKey(KeyCode.Return))
            {
                _pads[0]._buttons |= (1U << 9);
            }

            //P2
            if (Input.GetKey(KeyCode.Keypad9))
            {
                _pads[1]._buttons |= (1U << 25);
            }
            if (Input.GetKey(KeyCode.LeftArrow))
            {
                _pads[1]._buttons |= (1U << 3);
            }
            if (Input.GetKey(KeyCode.RightArrow))
            {
                _pads[1]._buttons |= (1U << 1);
            }
            if (Input.GetKey(KeyCode.Keypad3))
            {
                _pads[1]._buttons |= (1U << 8);
            }
            if (Input.GetKey(KeyCode.Keypad1))
            {
                _pads[1]._buttons |= (1U << 9);
            }
        }

        void Update()
        {
            if (!_init)
                return;

            // Pads are cleared every frame because buttons are only ORed in; with input disabled,
            // the module still receives these empty pads.
            _pads[0]._buttons = 0;
            _pads[0]._analogLX = 0;
            _pads[0]._analogLY = 0;
            _pads[0]._analogRX = 0;
            _pads[0]._analogRY = 0;
            _pads[1]._buttons = 0;
            _pads[1]._analogLX = 0;
            _pads[1]._analogLY = 0;
            _pads[1]._analogRX = 0;
            _pads[1]._analogRY = 0;

            if (_input)
            {
                var padType = InputManager.Instance.GetPadType(InputManager.Instance.GetControllerType(InputManager.PadID.PAD_1));
                // The keyboard path is used only when the multi-keyboard option is on and player
                // one's controller is a keyboard.
                if(GlobalData.Instance.saveData.param.keyboardMultiOnOff && padType == InputManager.PadType.TYPE_KEYBOARD){
                    InputKeyUpdate();
                }else{
                    if(PadID_2p == InputManager.PadID.NUM){
                        for(PLAYER_CTRL plc = PLAYER_CTRL.PL_2; plc < PLAYER_CTRL.NUM; plc+=1){
                            if(InputManager.Instance.SetPlayerController(plc, false)){
                                return;
                            }
                        }
                        // Any pad from PAD_2 upward that triggers a key claims player two; if
                        // several do in one frame, the highest ID wins.
                        for(InputManager.PadID padId = InputManager.PadID.PAD_2; padId < InputManager.PadID.NUM; padId+=1){
                            if(InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.ANY, padId)){
                                PadID_2p = padId;
                            }
                        }
                    }

                    for(int no = 0; no < 2; no++){
                        // Unassigned slots are skipped, leaving that player's buttons at zero.
                        var padId = no == 0 ? PadID_1p : PadID_2p;
                        if(padId != InputManager.PadID.NUM){
                            if (InputManager.Instance.IsNpadPressKey(InputManager.KeyID.L1, padId))
                            {
                                _pads[no]._buttons |= (1U << 24);
                            }
                            if (InputManager.Instance.IsNpadPressKey(InputManager.KeyID.R1, padId))
                            {
                                _pads[no]._buttons |= (1U << 25);
                            }

                            // Up and down are edge-triggered, while the other keys report held
                            // state.
                            if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.UP, padId))
                            {
                                _pads[no]._buttons |= (1U << 0);
                            }
                            if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.DOWN, padId))
                            {
                                _pads[no]._buttons |= (1U << 2);
                            }
                            if (InputManager.Instance.IsNpadPressKey(InputManager.KeyID.LEFT, padId))
                            {
                                _pads[no]._buttons |= (1U << 3);
                            }
                            if (InputManager.Instance.IsNpadPressKey(InputManager.KeyID.RIGHT, padId))
                            {
                                _pads[no]._buttons |= (1U << 1);
                            }

                            if (InputManager.Instance.IsNpadPressKey(InputManager.KeyID.SHOT, padId))
                            {
                                _pads[no]._buttons |= (1U << 8);
                            }
                            if (InputManager.Instance.IsNpadPressKey(InputManager.KeyID.JUMP, padId))
                            {
                                _pads[no]._buttons |= (1U << 9);
                            }
                        }
                    }

                }
            }

            // Order matters: this frame's input goes in, the module steps and renders, and only
            // then is its frame read back.
            ElmemexModuleImporter.setInputData(_pads);

            ElmemexModuleImporter.update();

            ElmemexModuleImporter.render();

            if (_texture != null && _textureBuffer != null)
            {
                ElmemexModuleImporter.getTexture(_textureBuffer);
                _texture.LoadRawTextureData(_textureBuffer);
                _texture.Apply();

                // The CRT render texture is refreshed only when the scanline option is on and the
                // game UI exists and is shown; otherwise it keeps its last frame.
                if (GlobalData.Instance.saveData.param.originalScanline && Singleton<GameUIManager>.Instance && Singleton<GameUIManager>.Instance.GetElmemexGameUI() && !Singleton<GameUIManager>.Instance.GetElmemexGameUI().IsHide()){
                    _crt.UpdateRenderTexture(_texture);
                }
            }

            //音声------
            if (_prepareSound == 0)
            {
                _lastEntriedIndex = 0;
                ElmemexModuleImporter.getSoundWaveBuffer((ulong)(_freq / 60), _soundBuffer[_lastEntriedIndex]);
                _atomSource.player.SetData(_gcHandle[_lastEntriedIndex].AddrOfPinnedObject(), _soundBuffer[_lastEntriedIndex].Length * 2);
                _prepareSound++;
            }
            else if (_prepareSound == 1)
            {
                _lastEntriedIndex = 1;
                ElmemexModuleImporter.getSoundWaveBuffer((ulong)(_freq / 60), _soundBuffer[_lastEntriedIndex]);
                _atomSource.player.EntryData(_gcHandle[_lastEntriedIndex].AddrOfPinnedObject(), _soundBuffer[_lastEntriedIndex].Length * 2);
                _atomSource.player.Start();
                _prepareSound++;
            }
            else
            {
                int framerate = 0;
                bool framerateSwitch = false;
                if (framerate == 0)
                {
                    for(int i = 0; i < (framerateSwitch ? 2 : 1); i++)
                    {
                        // Refills only while fewer than four entries are queued, taking the next
                        // ring slot, so slot 4 is followed by slot 0. The byte size passed is
                        // Length * 2 because each sample is a two-byte short.
                        if (_atomSource.player.GetNumEntries() < _numEntries - 1)
                        {
                            int index = (_lastEntriedIndex + 1) % 5;
                            ElmemexModuleImporter.getSoundWaveBuffer((ulong)(_freq / 60), _soundBuffer[index]);
                            // The index advances only when the entry is accepted, so a refused
                            // buffer's slot is refilled and retried next frame.
                            if (_atomSource.player.EntryData(_gcHandle[index].AddrOfPinnedObject(), _soundBuffer[index].Length * 2))
                            {
                                _lastEntriedIndex = index;
                            }
                        }
                    }
                }
            }
            //------

            var state = (ElmemexModuleImporter.GameState)ElmemexModuleImporter.getGameState();
            // On the step from the game-over screen to the demo, _hiScore keeps the largest of
            // itself and each player's one-play high score: player scores of 3000 and 5000 against
            // a stored 4000 give 5000.
            if (state == ElmemexModuleImporter.GameState.GameState_AdvertiseDemo && _oldState == ElmemexModuleImporter.GameState.GameState_GameOver_Screen)
            {
                long hiScore = ElmemexModuleImporter.getOnePlayHiScore(0);
                if (hiScore > _hiScore)
                {
                    _hiScore = hiScore;
                }
                hiScore = ElmemexModuleImporter.getOnePlayHiScore(1);
                if (hiScore > _hiScore)
                {
                    _hiScore = hiScore;
                }
            }

            var newAllClear = ElmemexModuleImporter.getAchievementStatus((uint)ElmemexModuleImporter.BUBBLEBOBBLE_achievement.ACHIEVEMENT_ALLCLEAR_NORMALMODE) | ElmemexModuleImporter.getAchievementStatus((uint)ElmemexModuleImporter.BUBBLEBOBBLE_achievement.ACHIEVEMENT_ALLCLEAR_SPECIALMODE);
            // A change in the combined all-clear flag of either mode since the previous frame
            // unlocks the trophy.
            if(_oldAllClear != newAllClear){
                TrophyManager.Instance.UnlockOriginalClearTrophy();
            }
            _oldAllClear = newAllClear;

            _oldState = state;
        }

        public void EnableInput()
        {
            _input = true;
        }
        public void DisableInput()
        {
            _input = false;
        }

        public void EnableAudio()
        {
            var bgmVol = GlobalData.Instance.saveData.param.BGMVol;
            // The saved BGM volume is scaled by 0.84 (0.6 * 1.4), so 0.5 gives 0.42; UpdateAll
            // applies the change to sound already playing.
            _atomSource.player.SetVolume(bgmVol * 0.6f * 1.4f);
            _atomSource.player.UpdateAll();
        }
        public void DisableAudio()
        {
            _atomSource.player.SetVolume(0.0f);
            _atomSource.player.UpdateAll();
        }
        public void EnableCheat()
        {
            _cheat = true;
        }
        public void DisableCheat()
        {
            _cheat = false;
        }
        public long GetHiScore()
        {
            return _hiScore;
        }
        public void ResetHiScore()
        {
            _hiScore = 0;
        }
        public void Pause()
        {
            ElmemexModuleImporter.pause(true);
        }
        public void Resume()
        {
            ElmemexModuleImporter.pause(false);
        }
        public void AttachRawImage(RawImage rawImage)
        {
            if(!_init){
                return;
            }

            if (rawImage != null)
            {
                if (!GlobalData.Instance.saveData.param.originalAspect)
                {
                    // A negative Y scale flips the image vertically; the smaller magnitude used
                    // when originalAspect is off shortens its height.
                    rawImage.transform.localScale = new Vector3(1, -0.85714f, 1);
                }
                else
                {
                    rawImage.transform.localScale = new Vector3(1, -1f, 1);
                }

                if (!GlobalData.Instance.saveData.param.originalScanline)
                {
                    // Without scanlines, the raw texture is shown cropped to a region starting at
                    // (0.0625, 0.125) that spans half its width and 0.875 of its height; with
                    // scanlines, the whole CRT render texture is used.
                    rawImage.uvRect = new Rect(0.0625f, 0.125f, 0.5f, 0.875f);
                    rawImage.texture = _texture;
                }
                else
                {
                    rawImage.uvRect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);
                    rawImage.texture = _crt.GetRenderTexture();
                }
            }
        }
        public void AttachMaterial(Material material)
        {
            if (!_init)
            {
                return;
            }

            if (material != null)
            {
                if (!GlobalData.Instance.saveData.param.originalAspect)
                {
                    // The negative Y scale flips the image, and the offset and scale select the
                    // part of the raw texture shown, with a different vertical span when
                    // originalAspect is off.
                    material.mainTextureScale = new Vector2(0.5f, -1.021f);
                    material.mainTextureOffset = new Vector2(0.0625f, 0.073f);
                }
                else
                {
                    material.mainTextureScale = new Vector2(0.5f, -0.875f);
                    material.mainTextureOffset = new Vector2(0.0625f, 0.0f);
                }
                material.mainTexture = _texture;
            }
        }
        public void AttachSpriteRenderer(SpriteRenderer renderer)
        {
            if (!_init)
            {
                return;
            }

            if (renderer != null)
            {
                var texInfo = ElmemexModuleImporter.getTextureInfo();
                // The sprite covers only the visible rectangle reported by the module, with its
                // pivot at the centre and one pixel per unit.
                renderer.sprite = Sprite.Create(_texture, new Rect(texInfo._rectX, texInfo._rectY, texInfo._rectW, texInfo._rectH), new Vector2(0.5f, 0.5f), 1.0f);
            }
        }

        public void ResetPadPlayer2(){
            // Clears player two's pad, so the next pad from PAD_2 upward that presses a key in
            // Update claims the slot again.
            PadID_2p = InputManager.PadID.NUM;
        }
    }
}
