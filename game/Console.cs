/*
 * Shows frame rate, texture and audio memory, and resume timers on the attached UI Text, and
 * samples managed-memory and GC statistics as it goes. Each frame, Update calls profileStatus
 * first and then measures the instantaneous FPS. It adds that FPS to a running sum until the
 * counter passes 60, and on that frame it averages the sum over 60 and rebuilds the text. Every
 * other frame returns before the text is touched.
 */
using UnityEngine;
using UnityEngine.UI;
using VelriNex;
using System;
using System.Collections.Generic;
using System.Text;

// デバッグコンソール用
public class Console : MonoBehaviour
{
	public const int SIZE_KB = 1024;
	/// <summary>
	/// 1024 * 1024 bytes, so 3145728 bytes are shown as 3.00MB.
	/// </summary>
	public const int SIZE_MB = 1048576;

    Text uitext;

    int fpsCnt = 0;
    float fps = 0;
    float fpsSum = 0;
    float fpsAve = 0;

	long m_UsedMemSize;			// 使用中のメモリ容量

	// GC
	long m_MaxUsedMemSize;		// 最大使用メモリ容量
	long m_CollectMemSize;		// 前回GC時の使用メモリ容量

	float m_LastCollectTime;	// 最終GC実行時間
	float m_LastCollectNum;	// GC実行回数
	/// <summary>
	/// A far-past start makes the first profileStatus call see more than 0.3 s elapsed, so it
	/// samples at once.
	/// </summary>
	float m_LastAllocSet = -9999;
	float m_CollectDeltaTime;	// 前回GCから今回までの時間
	float m_LastCollectDeltaTime;// 前回GCが走っていた時間

	// アロケート情報サンプル
	long m_AllocRate;			// 1秒あたりの確保メモリ容量
	long m_LastAllocMemSize;	// 最終確保メモリ容量

	string[] keys;
    Dictionary<string, string> dic;
    string data;

    void Start()
    {
        uitext = GetComponent<Text>();

        fpsCnt = 0;
        fps = 0;
        fpsSum = 0;
        fpsAve = 0;
    }

	// Update is called once per frame
    void Update()
    {
		StringBuilder data = new StringBuilder();

		// FPS解析の取得
		profileStatus();

        // fps値を更新
        fps = 1.0f / Time.deltaTime;
        fpsCnt++;

        // fps値を更新
        if (fpsCnt > 60)
        {
            // The counter resets only here, so the text is rebuilt about once every 61 frames. For
            // example, a sum of 1800 gives 30.000.
            fpsAve = fpsSum / 60f;
            fpsCnt = 0;
            fpsSum = 0;
        }
        else
        {
            fpsSum += fps;
            // Skips the text rebuild on accumulating frames.
            return;
        }
            

        // コンソールのText更新
		data.AppendLine("-----FPS解析-----");
        data.AppendLine(fps.ToString("0.000") + " FPS");
        data.AppendLine(fpsAve.ToString("0.000") + " FPS ave");

		data.AppendLine("TextureSizeOnMem:" + ((float)Util.texAmountSize / SIZE_MB).ToString("0.00") + "MB");
		data.AppendLine("audioSizeOnMem:" + ((float)SoundManager.soundAmountSize / SIZE_MB).ToString("0.00") + "MB");
		data.AppendLine("resume:" + App.resumeTimer.ToString("0.0"));
		data.AppendLine("old resume:" + App.oldResumeTimer.ToString("0.0"));
		data.AppendLine("");
		data.AppendLine("");

		uitext.text = data.ToString();
	}

	private void profileStatus()
	{
		// アロケート情報収集
		int collectCnt = System.GC.CollectionCount(0);
		// Detects a change in the gen-0 collection count since the last call, not the number of
		// collections in between.
		if (m_LastCollectNum != collectCnt)
		{
			m_LastCollectNum = collectCnt;
			m_CollectDeltaTime = Time.realtimeSinceStartup - m_LastCollectTime;
			m_LastCollectTime = Time.realtimeSinceStartup;
			m_LastCollectDeltaTime = Time.deltaTime;
			// m_UsedMemSize is read again only below, so this stores the previous call's reading,
			// taken before the collection that was just detected.
			m_CollectMemSize = m_UsedMemSize;
		}

		// メモリ使用量確認
		m_UsedMemSize = System.GC.GetTotalMemory(false);
		if (m_UsedMemSize > m_MaxUsedMemSize)
		{
			m_MaxUsedMemSize = m_UsedMemSize;
		}

		// アロケート情報収集
		if (Time.realtimeSinceStartup - m_LastAllocSet > 0.3f)
		{
			long diffSize = m_UsedMemSize - m_LastAllocMemSize;
			m_LastAllocMemSize = m_UsedMemSize;
			m_LastAllocSet = Time.realtimeSinceStartup;
			// A drop in used memory, as after a GC, keeps the previous rate rather than storing a
			// negative one.
			if (diffSize >= 0)
			{
				m_AllocRate = diffSize;
			}
		}
	}
}
