/*
 * Records play stats for each level and appends every finished level's record to a JSON list on
 * disk. The stats are elapsed time, completed view changes, block moves and the scene name. One
 * instance persists across scenes. Start resets the record and subscribes to the level, view and
 * block events. OnLevelFinish turns the stored start time into a duration, saves it, then clears
 * the record.
 */
using System.Collections.Generic;
using System;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace OrthoIso
{
    public class PlayerStatusManager : MonoBehaviour
    {
        public static readonly System.String StatusFolder = Application.streamingAssetsPath;

        private static PlayerStatusManager s_instance;
        public static PlayerStatusManager Instance
        {
            get
            {
                // Falls back to a scene search when Awake has not yet registered an instance.
                if (s_instance == null)
                    s_instance = FindObjectOfType<PlayerStatusManager>();
                return s_instance;
            }
        }

        public static String StatusPath => Path.Combine(StatusFolder, "Status", "PlayerStatus.json");


        void Awake()
        {
            if (s_instance != null)
            {
                // A later copy destroys itself at once, so its Start never runs and it never
                // subscribes. Only the first instance counts events.
                DestroyImmediate(gameObject);
                return;
            }
            else
            {
                s_instance = this;
                DontDestroyOnLoad(gameObject);
            }
        }

        [JsonObject]
        private struct LevelStatus
        {
            public float time;
            public int viewChangeCnt;
            public int blockMoveCnt;
            public string levelName;

        }
        private LevelStatus m_curStatus;

        private List<LevelStatus> m_statusList;

        // Start is called before the first frame update
        void Start()
        {
            OnLevelStart();
            Events.LevelStartEvent.AddListener(OnLevelStart);
            Events.LevelFinishEvent.AddListener(OnLevelFinish);
            Events.ViewTweeningEvent.AddListener(OnViewChange);
            Events.BlockMoveEvent.AddListener(OnBlockMove);
        }

        private void OnDestroy()
        {
            Events.LevelStartEvent.RemoveListener(OnLevelStart);
            Events.LevelFinishEvent.RemoveListener(OnLevelFinish);
            Events.ViewTweeningEvent.RemoveListener(OnViewChange);
            Events.BlockMoveEvent.RemoveListener(OnBlockMove);
        }

        private void OnLevelStart()
        {
            // Until the level finishes, time holds the start timestamp, not a duration.
            m_curStatus.time = Time.time;
            m_curStatus.viewChangeCnt = 0;
            m_curStatus.blockMoveCnt = 0;
            m_curStatus.levelName = LevelLoader.GetCurrSceneName();
        }

        private void OnLevelFinish()
        {
            // Converts the start timestamp into elapsed seconds. For example, a level started at
            // 12.0 and finished at 47.5 gives 35.5.
            m_curStatus.time = Time.time - m_curStatus.time;
            SaveToFile();

            m_curStatus.time = 0;
            m_curStatus.viewChangeCnt = 0;
            m_curStatus.blockMoveCnt = 0;
            m_curStatus.levelName = String.Empty;
        }

        private void SaveToFile()
        {
            // The whole list is read, extended by one record and rewritten, so records from
            // earlier levels and sessions are kept.
            if (File.Exists(StatusPath))
            {
                try
                {
                    String fileData = File.ReadAllText(StatusPath);
                    m_statusList = JsonConvert.DeserializeObject<List<LevelStatus>>(fileData);
                }
                catch (System.Exception ex)
                {
                    // If reading or parsing fails, the error is logged and nothing is written, so
                    // the existing file stays untouched.
                    Debug.LogError(ex);
                    return;
                }
            }
            else
            {
                m_statusList = new List<LevelStatus>();
            }

            m_statusList.Add(m_curStatus);

            String json = JsonConvert.SerializeObject(m_statusList, Formatting.Indented);

            File.WriteAllText(StatusPath, json);
        }

        private void OnViewChange(bool isStart)
        {
            // Only calls with isStart false are counted. A change reported both at its start and
            // at its end therefore adds one, not two.
            if(!isStart)
                m_curStatus.viewChangeCnt++;
        }

        private void OnBlockMove()
        {
            m_curStatus.blockMoveCnt++;
        }
    }
}
