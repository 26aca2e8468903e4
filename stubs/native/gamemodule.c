/*
 * Stand-in for the arcade game module that ELMEMEX/ElmemexModuleImporter.cs imports
 * (the library its DllImport names; the build passes its name prefix as MODULE_PREFIX): no emulation; every function the importer declares is exported.
 * Each update advances a frame count and a small state machine driven by the pad bits:
 * program start -> initialize -> POST -> advertise demo. A coin (bit 24) adds a credit; start (bit 25) with a
 * credit begins play for that pad's player. While playing, the score rises with time; holding shot (bit 8),
 * or the full-power debug flag, clears a round every ROUND_FRAMES (power-clear clears one at once); clearing
 * FINAL_ROUND rounds sets the all-clear achievement and shows the ending. A life is lost every LIFE_FRAMES;
 * with no lives left -> game over screen -> demo. With the unlimited-continue setting (16) the continue screen
 * comes first: start with a credit within CONTINUE_FRAMES plays on; with the one-player setting (19) only the
 * first pad's start begins play. The picture is a blank (opaque black) BGRA
 * buffer and the sound is silence. Each player's best score is kept and goes to the save data.
 * C's int stands for the importer's marshalled bool (4 bytes).
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define EXPORT __attribute__((visibility("default")))
/* Exported names are the importer's: MODULE_PREFIX "_gt_" name. */
#define GT_JOIN(prefix, name) prefix##_gt_##name
#define GT_NAME(prefix, name) GT_JOIN(prefix, name)
#define GT(name) GT_NAME(MODULE_PREFIX, name)

enum { ST_PROGRAM_START, ST_INITIALIZE, ST_POST, ST_DEMO, ST_PLAY, ST_GAME_OVER, ST_RANKING, ST_CONTINUE, ST_ENDING };
enum { BTN_SHOT = 8, BTN_COIN = 24, BTN_START = 25 };

#define TEX_W 256
#define TEX_H 224
#define SOUND_FREQ 48000
#define SOUND_CHANNELS 2
#define PLAYERS 2
#define ACHIEVEMENTS 2
#define MAX_SETTINGS 64
#define SAVE_SIZE 64
#define POST_FRAMES 60
#define GAME_OVER_FRAMES 180
#define ENDING_FRAMES 300
#define CONTINUE_FRAMES 600
#define ROUND_FRAMES 600
#define FINAL_ROUND 3
#define LIFE_FRAMES 1800
#define SCORE_STEP_FRAMES 6
#define SCORE_STEP 10

typedef struct { uint64_t buttons; uint16_t lx, ly, rx, ry; } gtPad;
typedef struct { uint32_t w, h; int32_t format, rect_x, rect_y, rect_w, rect_h, rotate; } gtTextureInfo;
typedef struct { int playing, lives; int64_t score, hiscore; } Player;

typedef struct
{
    int version, paused, state;
    uint32_t frame, state_frame, round_frame;
    int credits, round;
    uint64_t buttons[PLAYERS], prev_buttons[PLAYERS];
    Player players[PLAYERS];
    int achievements[ACHIEVEMENTS];
    int pending[MAX_SETTINGS], pending_count, applied[MAX_SETTINGS], applied_count;
    int lives_setting, free_continue, one_player;
    int disable_hit, never_decrement, full_power, power_clear, give_up, round_select, round_no, another1, another2;
    uint8_t texture[TEX_W * TEX_H * 4];
    uint8_t save[SAVE_SIZE];
} Module;

static Module *m;

static void enter(int state)
{
    m->state = state;
    m->state_frame = 0;
}

static void blank_texture(void)
{
    for (size_t i = 0; i < sizeof m->texture; i += 4)
    {
        m->texture[i] = m->texture[i + 1] = m->texture[i + 2] = 0;
        m->texture[i + 3] = 255;
    }
}

/* Save data: "BBSV", then each player's best score (8 bytes each), then the achievement flags. */
static void write_save(uint8_t *out)
{
    memset(out, 0, SAVE_SIZE);
    memcpy(out, "BBSV", 4);
    for (int p = 0; p < PLAYERS; p++)
        memcpy(out + 8 + 8 * p, &m->players[p].hiscore, 8);
    for (int a = 0; a < ACHIEVEMENTS; a++)
        out[8 + 8 * PLAYERS + a] = (uint8_t)m->achievements[a];
}

static void read_save(void)
{
    if (memcmp(m->save, "BBSV", 4) != 0)
        return;
    for (int p = 0; p < PLAYERS; p++)
        memcpy(&m->players[p].hiscore, m->save + 8 + 8 * p, 8);
    for (int a = 0; a < ACHIEVEMENTS; a++)
        m->achievements[a] = m->save[8 + 8 * PLAYERS + a] != 0;
}

EXPORT void GT(ReleaseGameModule)(void)
{
    free(m);
    m = NULL;
}

EXPORT int GT(CreateGameModule)(int version)
{
    GT(ReleaseGameModule)();
    m = calloc(1, sizeof *m);
    if (!m)
        return 0;
    m->version = version;
    m->lives_setting = 3;
    blank_texture();
    write_save(m->save);
    return 1;
}

EXPORT void GT(reset)(void)
{
    if (!m)
        return;
    m->frame = 0;
    m->credits = 0;
    for (int p = 0; p < PLAYERS; p++)
        m->players[p].playing = 0;
    enter(ST_PROGRAM_START);
}

EXPORT void GT(setInputData)(const gtPad *pads, uint32_t count)
{
    if (!m)
        return;
    for (int p = 0; p < PLAYERS; p++)
        m->buttons[p] = pads && (uint32_t)p < count ? pads[p].buttons : 0;
}

static void join(int p)
{
    m->credits--;
    m->players[p].playing = 1;
    m->players[p].lives = m->lives_setting;
    m->players[p].score = 0;
}

static void end_play(int state)
{
    for (int p = 0; p < PLAYERS; p++)
        m->players[p].playing = 0;
    enter(state);
}

static void play_frame(const uint64_t *pressed)
{
    int any = 0, shot = 0;
    for (int p = 0; p < PLAYERS; p++)
    {
        Player *pl = &m->players[p];
        if (!pl->playing)
        {
            if ((pressed[p] >> BTN_START & 1) && m->credits > 0)
                join(p);
            continue;
        }
        if (m->state_frame % SCORE_STEP_FRAMES == 0)
            pl->score += SCORE_STEP;
        if (pl->score > pl->hiscore)
            pl->hiscore = pl->score;
        shot |= (int)(m->buttons[p] >> BTN_SHOT & 1);
        if (!m->disable_hit && m->state_frame % LIFE_FRAMES == 0 && !m->never_decrement && --pl->lives <= 0)
            pl->playing = 0;
        any |= pl->playing;
    }
    if (m->give_up || !any)
    {
        int state = m->give_up || !m->free_continue ? ST_GAME_OVER : ST_CONTINUE;
        m->give_up = 0;
        end_play(state);
        return;
    }
    if (shot || m->full_power)
        m->round_frame++;
    if (m->round_frame >= ROUND_FRAMES || m->power_clear)
    {
        m->round_frame = 0;
        m->power_clear = 0;
        if (++m->round > FINAL_ROUND)
        {
            m->achievements[m->another1 || m->another2 ? 1 : 0] = 1;
            end_play(ST_ENDING);
        }
    }
}

EXPORT void GT(update)(void)
{
    if (!m || m->paused)
        return;
    uint64_t pressed[PLAYERS];
    for (int p = 0; p < PLAYERS; p++)
    {
        pressed[p] = m->buttons[p] & ~m->prev_buttons[p];
        m->prev_buttons[p] = m->buttons[p];
        if (p > 0 && m->one_player)
            pressed[p] &= ~(1ULL << BTN_START);
        if ((pressed[p] >> BTN_COIN & 1) && m->credits < 9)
            m->credits++;
    }
    m->frame++;
    m->state_frame++;
    switch (m->state)
    {
    case ST_PROGRAM_START:
        enter(ST_INITIALIZE);
        break;
    case ST_INITIALIZE:
        enter(ST_POST);
        break;
    case ST_POST:
        if (m->state_frame >= POST_FRAMES)
            enter(ST_DEMO);
        break;
    case ST_DEMO:
        for (int p = 0; p < PLAYERS && m->state == ST_DEMO; p++)
        {
            if ((pressed[p] >> BTN_START & 1) && m->credits > 0)
            {
                join(p);
                m->round = m->round_select && m->round_no > 0 ? m->round_no : 1;
                m->round_frame = 0;
                enter(ST_PLAY);
            }
        }
        break;
    case ST_PLAY:
        play_frame(pressed);
        break;
    case ST_CONTINUE:
        for (int p = 0; p < PLAYERS && m->state == ST_CONTINUE; p++)
        {
            if ((pressed[p] >> BTN_START & 1) && m->credits > 0)
            {
                join(p);
                enter(ST_PLAY);
            }
        }
        if (m->state == ST_CONTINUE && m->state_frame >= CONTINUE_FRAMES)
            enter(ST_GAME_OVER);
        break;
    case ST_ENDING:
        if (m->state_frame >= ENDING_FRAMES)
            enter(ST_GAME_OVER);
        break;
    default:
        if (m->state_frame >= GAME_OVER_FRAMES)
            enter(ST_DEMO);
        break;
    }
}

EXPORT void GT(pause)(int flag) { if (m) m->paused = flag != 0; }
EXPORT float GT(getBuildVersion)(void) { return m ? m->version / 100.0f : 0.0f; }
EXPORT void GT(render)(void) { if (m) blank_texture(); }

EXPORT void GT(getTextureInfo)(gtTextureInfo *info)
{
    if (!info)
        return;
    memset(info, 0, sizeof *info);
    info->w = info->rect_w = TEX_W;
    info->h = info->rect_h = TEX_H;
    info->format = 1; /* GT_TEXTURE_FORMAT_B8G8R8A8_UNORM */
}

EXPORT void GT(getTexture)(uint8_t **buffer) { if (buffer) *buffer = m ? m->texture : NULL; }
EXPORT uint64_t GT(getTextureSize)(void) { return (uint64_t)TEX_W * TEX_H * 4; }
EXPORT uint32_t GT(getFrameCount)(void) { return m ? m->frame : 0; }
EXPORT int GT(getGameState)(void) { return m ? m->state : ST_PROGRAM_START; }
EXPORT int GT(getSoundFreq)(void) { return SOUND_FREQ; }
EXPORT int GT(getSoundChannelCount)(void) { return SOUND_CHANNELS; }

/* Writes sampleCount shorts of silence (the importer's contract: the buffer holds at least that many). */
EXPORT int GT(getSoundWaveBuffer)(uint64_t sample_count, int16_t *buffer)
{
    if (!m || !buffer)
        return 0;
    memset(buffer, 0, (size_t)sample_count * sizeof *buffer);
    return 1;
}

EXPORT int GT(getMaxPlayers)(void) { return PLAYERS; }

EXPORT int GT(getAchievementStatus)(uint32_t no)
{
    return m && no < ACHIEVEMENTS ? m->achievements[no] : 0;
}

EXPORT void GT(setAchievementStatus)(uint32_t no, int flag)
{
    if (m && no < ACHIEVEMENTS)
        m->achievements[no] = flag != 0;
}

EXPORT uint64_t GT(getSaveDataSize)(void) { return SAVE_SIZE; }

EXPORT void GT(setSaveDataMemory)(const uint8_t *pointer)
{
    if (!m || !pointer)
        return;
    memcpy(m->save, pointer, SAVE_SIZE);
    read_save();
}

EXPORT void GT(initSaveData)(void)
{
    if (!m)
        return;
    for (int p = 0; p < PLAYERS; p++)
        m->players[p].hiscore = 0;
    memset(m->achievements, 0, sizeof m->achievements);
    write_save(m->save);
}

EXPORT void GT(getSaveDataMemory)(uint8_t **ptr) { if (ptr) *ptr = m ? m->save : NULL; }

/* Brings the save memory up to date; true when it changed. */
EXPORT int GT(updateSaveDataMemory)(void)
{
    if (!m)
        return 0;
    uint8_t fresh[SAVE_SIZE];
    write_save(fresh);
    int changed = memcmp(fresh, m->save, SAVE_SIZE) != 0;
    memcpy(m->save, fresh, SAVE_SIZE);
    return changed;
}

EXPORT void GT(initGameSetting)(void) { if (m) m->pending_count = 0; }

EXPORT void GT(addGameSetting)(int setting)
{
    if (m && m->pending_count < MAX_SETTINGS)
        m->pending[m->pending_count++] = setting;
}

/* Applies the settings added since initGameSetting; DIPSW 12..15 give 1, 2, 3 or 5 lives, 16 unlimited continues, 19 one player. */
EXPORT void GT(reflectGameSetting)(void)
{
    static const int lives[] = { 1, 2, 3, 5 };
    if (!m)
        return;
    memcpy(m->applied, m->pending, sizeof m->pending);
    m->applied_count = m->pending_count;
    m->free_continue = m->one_player = 0;
    for (int i = 0; i < m->applied_count; i++)
        if (m->applied[i] >= 12 && m->applied[i] <= 15)
            m->lives_setting = lives[m->applied[i] - 12];
        else if (m->applied[i] == 16)
            m->free_continue = 1;
        else if (m->applied[i] == 19)
            m->one_player = 1;
}

EXPORT void GT(DebugParameter_setDisableHitJudge)(int f) { if (m) m->disable_hit = f != 0; }
EXPORT void GT(DebugParameter_setNeverDecrementStock)(int f) { if (m) m->never_decrement = f != 0; }
EXPORT void GT(DebugParameter_setFullPower)(int f) { if (m) m->full_power = f != 0; }
EXPORT void GT(DebugParameter_setPowerClear)(int f) { if (m) m->power_clear = f != 0; }
EXPORT void GT(DebugParameter_setGiveUp)(int f) { if (m) m->give_up = f != 0; }
EXPORT void GT(DebugParameter_setRoundSelectEnable)(int f) { if (m) m->round_select = f != 0; }
EXPORT void GT(DebugParameter_setRoundNo)(int no) { if (m) m->round_no = no; }
EXPORT void GT(DebugParameter_setAnotherMode1)(int f) { if (m) m->another1 = f != 0; }
EXPORT void GT(DebugParameter_setAnotherMode2)(int f) { if (m) m->another2 = f != 0; }

EXPORT int64_t GT(getCurrentScore)(int p) { return m && p >= 0 && p < PLAYERS ? m->players[p].score : 0; }
EXPORT int64_t GT(getOnePlayHiScore)(int p) { return m && p >= 0 && p < PLAYERS ? m->players[p].hiscore : 0; }
