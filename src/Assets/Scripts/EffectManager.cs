/*
 * Loads effect prefabs from Resources in Awake, creates an object pool for each in Start, and
 * plays them on request: tile-clearing particles chosen by item id, named particles and
 * animations, combo and notice words, score popups and flying colour-ball effects. Particle and
 * animation effects are recorded as EffectInfo entries in m_Releaselist. Update polls those
 * entries each frame, running the callback and returning the object to its pool once playback
 * stops. Tween-driven effects instead release or destroy their objects from DOTween completion
 * callbacks. Pools are keyed by prefab asset name, so the strings used to fetch effects must match
 * the names loaded in Awake.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using LuaFramework;
using UnityEngine.UI;
using PribeZa.UI;
using System;
using EffectName = FruitGarden.EffectName;

/// <summary>
/// 特效管理器
/// </summary>
public class EffectManager : Manager
{
    /// <summary>
    /// Tracks one playing effect until Update releases it. poolName is the key passed to
    /// ObjPoolManager.Release. Whichever of particle or animation is set decides when playback
    /// counts as finished, and callback runs once at that moment.
    /// </summary>
    public class EffectInfo
    {
        public string poolName;
        public GameObject go;
        public ParticleSystem particle;
        public Animation animation;
        public Action callback;
    }
    /// <summary>
    /// 连击的提示文字
    /// </summary>
    GameObject[] ComboWordPrefab = new GameObject[4];

    /// <summary>
    /// Instantiated and destroyed on each use by PopPraiseWord rather than pooled, like
    /// ComboWordPrefab and moveBonusPrefab.
    /// </summary>
    GameObject NoMatchPrefab;

    //================消除动画====================
    GameObject[] stonePrefab = new GameObject[5]; //巧克力（受击）动画
    /// <summary>
    /// Indexed by fruit colour. Entry i is loaded from effect_xiaochu_i, and PlayParticle fetches
    /// the pool of that same name using the square's color, so colours 0 to 5 are covered.
    /// </summary>
    GameObject[] matchPrefab = new GameObject[6]; //水果消除动画
    /// <summary>
    /// Two jelly levels, loaded as effect_jelly_1 and effect_jelly_2. PlayParticle picks one with
    /// hp + 1, so hp must be 0 or 1.
    /// </summary>
    GameObject[] floorPrefab = new GameObject[2]; //泡泡糖（受击）动画
    GameObject[] moveStonePrefab = new GameObject[2]; //巧克力（移动）
    GameObject SynthetisePrefab;
    GameObject[] twoStonePrefab = new GameObject[2]; //石头（移动）
    GameObject[] oilPrefab = new GameObject[2];//油漆
    GameObject[] lockPrefab = new GameObject[2];//锁动画
    GameObject[] virusPrefab = new GameObject[2];//病毒动画

    /// <summary>
    /// Indexed by colour like matchPrefab. Entries are loaded from EffectName.BUBBLE plus i (0 to
    /// 5), which is the same name PlayParticle builds for id 15.
    /// </summary>
    GameObject[] bubblePrefab = new GameObject[6];//泡沫消融动画

    //===============合成后的爆炸特效============
    GameObject stripePrefab;
    GameObject bombPrefab;
    GameObject warpGatePrefab;
    GameObject samePrefab;
    GameObject sameFlyPrefab;
    GameObject lihePrefab;

    /// <summary>
    /// 存放一个key对应一个GameObjectPool[]
    /// key是combolevel等级
    /// </summary>
     Dictionary<int, GameObjectPool[]> gameObjectPoolMap = new Dictionary<int, GameObjectPool[]>();

    GameObject moveBonusPrefab;  //移动奖励字体
    GameObject popScorePrefab;
    GameObject fireworksPrefab;  //焰火 

    /// <summary>
    /// Set by the first instance to run Awake. It is null before that and again after that instance
    /// is destroyed.
    /// </summary>
    private static EffectManager m_Instance;
    public static EffectManager Instance
    {
        get
        {
            return m_Instance;
        }
    }
    /// <summary>
    /// Folder inside Resources that most effect prefabs load from; word prefabs, the stripe effect
    /// and PopScore come from Prefabs/ instead.
    /// </summary>
    private string effectPath = "Effects/Common/";

    /// <summary>
    /// Pool capacity argument for the per-tile effects. Popup and combination effects use 3*3*9 =
    /// 81, and fireworks use 5.
    /// </summary>
    const int POOLSIZE = 100;

    /// <summary>
    /// Effects waiting for playback to end. PlayParticle and PlayAnimation fill it, and Update
    /// drains it.
    /// </summary>
    private List<EffectInfo> m_Releaselist;
    /// <summary>
    /// Scratch list reused by Update to collect entries during the scan. Removal happens only after
    /// the scan, so the scan never removes from the list it is walking.
    /// </summary>
    private List<EffectInfo> m_rmList;

    void Awake()
    {
        // Only the first instance claims the singleton. A later one still loads prefabs but cannot
        // be reached through Instance.
        if (m_Instance == null)
        {
            m_Instance = this;
        }

        //消除动画【flybiao】
        for (int i = 0; i < matchPrefab.Length; i++)
        {
            // Resources.Load returns null for a missing path, and Start reads .name from every
            // entry, so each asset listed here has to exist.
            matchPrefab[i] = Resources.Load<GameObject>(effectPath + "effect_xiaochu_" + i);
        }
        //岩浆动画
        for (int i = 0; i < floorPrefab.Length; i++)
            floorPrefab[i] = Resources.Load<GameObject>(effectPath + "effect_jelly_" + (i + 1));
        //石头
        for (int i = 0; i < stonePrefab.Length; i++)
            stonePrefab[i] = Resources.Load<GameObject>(effectPath + "effect_stone_" + (i + 1));
        //移动石头
        for (int i = 0; i < moveStonePrefab.Length; i++)
            moveStonePrefab[i] = Resources.Load<GameObject>(effectPath + "effect_move_stone_" + (i + 1));
        for (int i = 0; i < twoStonePrefab.Length; i++)
            twoStonePrefab[i] = Resources.Load<GameObject>(effectPath + "effect_move_stone_" + (i + 1));

        for (int i = 0; i < oilPrefab.Length; i++)
            oilPrefab[i] = Resources.Load<GameObject>(effectPath + "effect_oil_" + (i + 1));

        for (int i = 0; i < lockPrefab.Length; i++)
            lockPrefab[i] = Resources.Load<GameObject>(effectPath + "effect_lock");

        for (int i = 0; i < virusPrefab.Length; i++)
            virusPrefab[i] = Resources.Load<GameObject>(effectPath + "effect_virus_" + (i + 1));

        for (int i = 0; i < ComboWordPrefab.Length; i++)
        {
            // Combo words are numbered from 1: index 0 loads Prefabs/combo_word1, so
            // PopPraiseWord's type 0 to 3 maps to combo_word1 to combo_word4.
            ComboWordPrefab[i] = Resources.Load<GameObject>("Prefabs/" + EffectName.COMBO_WORD + (i + 1));
        }

        for (int i = 0; i < bubblePrefab.Length; i++)
        {
            bubblePrefab[i] = Resources.Load<GameObject>(effectPath + EffectName.BUBBLE + i);
        }

        SynthetisePrefab = Resources.Load<GameObject>(effectPath + "effect_synthetise");
        stripePrefab = Resources.Load<GameObject>("Prefabs/Particle/StripesEffect");
        popScorePrefab = Resources.Load<GameObject>("Prefabs/PopScore");
        bombPrefab = Resources.Load<GameObject>(effectPath + EffectName.BOMB);
        warpGatePrefab = Resources.Load<GameObject>(effectPath + EffectName.WARP_GATE);
        samePrefab = Resources.Load<GameObject>(effectPath + EffectName.COLORFUL);
        sameFlyPrefab = Resources.Load<GameObject>(effectPath + EffectName.COLORFUL_FLY);
        lihePrefab = Resources.Load<GameObject>(effectPath + EffectName.GIFT_BOMB);
        NoMatchPrefab = Resources.Load<GameObject>("Prefabs/" + EffectName.NO_MATCHES);
        moveBonusPrefab = Resources.Load<GameObject>("Prefabs/" + EffectName.MOVE_BONUS);
        fireworksPrefab = Resources.Load<GameObject>(effectPath + EffectName.FireWorks);

        // Created in Awake so both lists exist before Update first runs.
        m_Releaselist = new List<EffectInfo>();
        m_rmList = new List<EffectInfo>();

    }

    /// <summary>
    /// Runs after every Awake, so all prefab fields are loaded by now. Each pool is keyed by the
    /// prefab's asset name, which is the string the play methods pass to ObjPoolManager.Get.
    /// </summary>
    void Start()
    {
        for (int i = 0; i < stonePrefab.Length; i++)
        {
            ObjPoolManager.CreatePool(stonePrefab[i].name, 0, POOLSIZE, stonePrefab[i]);
        }
        // The stripe effect is pooled under EffectName.STRIPE rather than under its prefab's name,
        // so it must be fetched by that key.
        ObjPoolManager.CreatePool(EffectName.STRIPE, 0, POOLSIZE, stripePrefab);
        for (int i = 0; i < matchPrefab.Length; i++)
        {
            ObjPoolManager.CreatePool(matchPrefab[i].name, 0, POOLSIZE, matchPrefab[i]);
        }
        for (int i = 0; i < floorPrefab.Length; i++)
        {
            ObjPoolManager.CreatePool(floorPrefab[i].name, 0, POOLSIZE, floorPrefab[i]);
        }
        for (int i = 0; i < moveStonePrefab.Length; i++)
        {
            ObjPoolManager.CreatePool(moveStonePrefab[i].name, 0, POOLSIZE, moveStonePrefab[i]);
        }
        for (int i = 0; i < twoStonePrefab.Length; i++)
        {
            ObjPoolManager.CreatePool(twoStonePrefab[i].name, 0, POOLSIZE, twoStonePrefab[i]);
        }

        for (int i = 0; i < oilPrefab.Length; i++)
        {
            ObjPoolManager.CreatePool(oilPrefab[i].name, 0, POOLSIZE, oilPrefab[i]);
        }

        for (int i = 0; i < lockPrefab.Length; i++)
        {
            ObjPoolManager.CreatePool(lockPrefab[i].name, 0, POOLSIZE, lockPrefab[i]);
        }

        for (int i = 0; i < virusPrefab.Length; i++)
        {
            ObjPoolManager.CreatePool(virusPrefab[i].name, 0, POOLSIZE, virusPrefab[i]);
        }
        for (int i = 0; i < bubblePrefab.Length; i++)
        {
            ObjPoolManager.CreatePool(bubblePrefab[i].name, 0, POOLSIZE, bubblePrefab[i]);
        }
        // PopScore is keyed by a literal that matches the name PopText uses for Get and Release.
        ObjPoolManager.CreatePool("PopScore", 0, 3 * 3 * 9, popScorePrefab);
        ObjPoolManager.CreatePool(SynthetisePrefab.name, 0, 3 * 3 * 9, SynthetisePrefab);
        ObjPoolManager.CreatePool(bombPrefab.name, 0, 3 * 3 * 9, bombPrefab);
        ObjPoolManager.CreatePool(warpGatePrefab.name, 0, 3 * 3 * 9, warpGatePrefab);
        ObjPoolManager.CreatePool(samePrefab.name, 0, 3 * 3 * 9, samePrefab);
        ObjPoolManager.CreatePool(sameFlyPrefab.name, 0, 3 * 3 * 9, sameFlyPrefab);
        ObjPoolManager.CreatePool(lihePrefab.name, 0, 3 * 3 * 9, lihePrefab);
        // Fireworks get the smallest capacity argument, 5.
        ObjPoolManager.CreatePool(fireworksPrefab.name, 0, 5, fireworksPrefab);
    }

    /// <summary>
    /// Polls every registered effect once per frame. A stopped particle or animation has its
    /// callback run and is queued for removal. An entry with neither component is queued without a
    /// callback. Queued objects then go back to their pools and leave the list.
    /// </summary>
    void Update()
    {
        lock (m_Releaselist)
        {
            m_rmList.Clear();
            for (int i = 0; i < m_Releaselist.Count; i++)
            {
                EffectInfo info = m_Releaselist[i];
                if (info == null)
                {
                    m_rmList.Add(info);
                }
                // The particle is tested first. An entry whose particle is still playing falls
                // through the else-if chain and stays for the next frame.
                if (info.particle != null && !info.particle.isPlaying)
                {
                    if (info.callback != null)
                    {
                        // The callback runs inside the lock and before the object is released, so
                        // the effect object is still out of the pool while it runs.
                        info.callback();
                    }
                    m_rmList.Add(info);
                }
                else if (info.animation != null && !info.animation.isPlaying)
                {
                    if (info.callback != null)
                    {
                        info.callback();
                    }
                    m_rmList.Add(info);
                }
                else if (info.particle == null && info.animation == null)
                {
                    m_rmList.Add(info);
                }
            }
            // Second pass. Removal is deferred to here because removing inside the scan would
            // shift later entries and skip them.
            for (int i = 0; i < m_rmList.Count; i++)
            {
                if (m_rmList[i] != null)
                {
                    // Returns the object under poolName. For particles that is the object's name;
                    // for animations it is the name passed to PlayAnimation.
                    ObjPoolManager.Release(m_rmList[i].poolName, m_rmList[i].go);
                }
                m_Releaselist.Remove(m_rmList[i]);
            }
        }
    }
    void Initialized()
    {

    }
    /// <summary>
    /// 播放消除的粒子
    /// </summary>
    /// <param name="data">Square数据</param>
    /// <param name="point">播放位置</param>
    /// <returns></returns>
    public void PlayParticle(FruitGarden.BaseItemData data, Vector3 point, Action callback = null)
    {
        // Maps the item id to a pool key. Ids that use hp add 1 because the assets are numbered
        // from 1: a stone (id 3) with hp 0 uses effect_stone_1, which is stonePrefab[0]. Ids with
        // no branch leave go null, so nothing plays and the callback is never called.
        GameObject go = null;
        //Square
        if (data.id == 0 || data.id == 16 || data.id == 17)
        {
            // Ids 0, 16 and 17 all use the colour-indexed clearing effect; for example, color 2
            // gives effect_xiaochu_2.
            go = ObjPoolManager.Get("effect_xiaochu_" + data.color);
        }
        // Stone
        else if (data.id == 3)
        {
            go = ObjPoolManager.Get("effect_stone_" + (data.hp + 1));
        }
        // MoveStone
        else if (data.id == 4)
        {
            go = ObjPoolManager.Get("effect_move_stone_" + (data.hp + 1));
        }
        else if (data.id == 5)
        {
            go = ObjPoolManager.Get("effect_lock");
        }

        else if (data.id == 6)
        {
            go = ObjPoolManager.Get("effect_oil_" + (data.hp + 1));
        }
        else if (data.id == 10)
        {
            go = ObjPoolManager.Get("effect_virus_" + (data.hp + 1));
        }
            else if(data.id == 8)
        {
            // Id 8 uses the colour-ball pool, the same key as EffectName.COLORFUL.
            go = ObjPoolManager.Get("effect_same_01");
        }

        else if (data.id == 9)
        {
            go = ObjPoolManager.Get("effect_jelly_" + (data.hp + 1));
        }
        // TWTwoStone
        else if (data.id == 14)
        {
            // Id 14 shares the moving-stone pools with id 4.
            go = ObjPoolManager.Get("effect_move_stone_" + (data.hp + 1));
        }
        else if (data.id == 15)
        {
            // The bubble key uses color rather than hp.
            go = ObjPoolManager.Get("effect_paopao_" + data.color);
        }
        if (go != null)
        {
            // The ParticleSystem is read from the first child, not the root, so the pooled object
            // needs at least one child. If that child has no ParticleSystem, the object is taken
            // from the pool but not registered, so Update never returns it.
            ParticleSystem par = go.transform.GetChild(0).GetComponent<ParticleSystem>();
            if (par != null)
            {
                go.transform.position = point;
                par.Play();

                //添加销毁等待时间
                EffectInfo effectInfo = new EffectInfo();
                effectInfo.callback = callback;
                effectInfo.particle = par;
                effectInfo.go = go;
                // The pool key comes from the object's name, so release reaches the right pool
                // only if that name equals the key used for Get.
                effectInfo.poolName = go.name;
                m_Releaselist.Add(effectInfo);
                // Resets any rotation the pooled object kept from an earlier use.
                go.transform.rotation = Quaternion.identity;
            }
        }
    }

    /// <summary>
    /// 确切名称播放粒子
    /// </summary>
    /// <param name="effectName"></param>
    /// <param name="point"></param>
    /// <param name="callback"></param>
    public void PlayParticle(string effectName, Vector3 point, Action callback = null)
    {
        // Same registration as the item-based overload, but the caller supplies the pool key
        // directly. A null result from Get does nothing and leaves the callback uncalled.
        GameObject go = ObjPoolManager.Get(effectName);
        if (go != null)
        {
            ParticleSystem par = go.transform.GetChild(0).GetComponent<ParticleSystem>();
            if (par != null)
            {
                go.transform.position = point;
                par.Play();

                //添加销毁等待时间
                EffectInfo effectInfo = new EffectInfo();
                effectInfo.callback = callback;
                effectInfo.particle = par;
                effectInfo.go = go;
                effectInfo.poolName = go.name;
                m_Releaselist.Add(effectInfo);
                go.transform.rotation = Quaternion.identity;
            }
        }
    }

    /// <summary>
    ///Transfrom 播放粒子特效（跟随动画）
    /// </summary>
    public void AddParticleAtTrans(string effectname, Transform parent)
    {
        // Parenting makes the object follow the parent's movement. It is not added to
        // m_Releaselist, so Update never returns it to its pool. If parent is null, the fetched
        // object is left where it was.
        GameObject go = ObjPoolManager.Get(effectname);
        if (go != null && parent != null)
        {
            go.transform.position = parent.position;
            go.transform.SetParent(parent);
        }
    }

    /// <summary>
    /// 播放彩球飞向方块列表
    /// </summary>
    /// <param name="target"></param>
    /// <param name="squarelist"></param>
    public void PlayColorfulEffect(FruitGarden.Square target, List<FruitGarden.Square> squarelist, Action callback = null)
    {
        // A null list completes at once by invoking the callback. Null entries inside the list are
        // skipped, so there can be fewer flights than list items.
        if (squarelist == null)
        {
            if (callback != null)
            {
                callback();
            }
            return;
        }
        List<Vector3> tempList = new List<Vector3>();
        for (int i = 0; i < squarelist.Count; i++)
        {
            FruitGarden.Square s = squarelist[i];
            if (s == null)
            {
                continue;
            }
            tempList.Add(s.transform.position);
        }
        // Converts the squares to world positions and delegates to the Vector3 overload.
        PlayColorfulEffect(target.transform.position, tempList, callback);
    }

    /// <summary>
    /// 播放彩球飞行
    /// </summary>
    /// <param name="target"></param>
    /// <param name="pointlist"></param>
    /// <param name="callback"></param>
    public void PlayColorfulEffect(Vector3 target, List<Vector3> pointlist, Action callback = null)
    {
        if (pointlist == null)
        {
            if (callback != null)
            {
                callback();
            }
            return;
        }
        bool isPlaySound = false;
        // Sets LevelManager's tween flag for the whole flight; the final callback clears it.
        FruitGarden.LevelManager.Instance.SetTweenFlag(true);
        List<GameObject> flyGolist = new List<GameObject>();   //保存所有的飞行物体
        float time = 1.5f;
        // Each flight is joined into one sequence so they all run together. The appended callback
        // fires only after they finish, at 1.5 s.
        DG.Tweening.Sequence s = DOTween.Sequence();
        for (int i = 0; i < pointlist.Count; i++)
        {
            GameObject go = ObjPoolManager.Get(EffectName.COLORFUL_FLY);
            flyGolist.Add(go); //保存飞行物
            go.transform.position = target;

            Vector3 v = pointlist[i] - target;
            float A = 1.0f;
            float B = -(v.x / v.y);
            // (A, B) is perpendicular to v because 1*v.x + (-(v.x/v.y))*v.y = 0. Scaled to length
            // 6, it gives curve control points on either side of target. For example, v = (2, 1)
            // gives (1, -2) normalized times 6, about (2.68, -5.37).
            Vector3 normal = new Vector3(A, B).normalized * 6;
            Vector3 posA = Vector3.zero;
            Vector3 posB = Vector3.zero;
            if (target.x > pointlist[i].x)
            {
                posA = normal + target;
                posB = -normal + target;
            }
            else
            {
                posB = -normal + target;
                posA = normal + target;
            }

            //出现过弯道限制【先设置为直线】
            Bezier bezier = new Bezier(target, posA, posB, pointlist[i]);
            List<Vector3> poslist = new List<Vector3>();


            // Samples ten curve points at t = 0.1, 0.2 ... 1.0.
            for (float j = 1.0f; j <= 10; j += 1.0f)
            {
                poslist.Add(bezier.GetPointAtTime(j * 0.1f));
            }
            // Each object moves in a straight line from target to its point over 1.5 s with
            // InOutQuad easing.
            s.Join(go.transform.DOMove(pointlist[i], time).SetEase(Ease.InOutQuad));
            
        }
        // Runs once after every flight. It returns all flying objects to the COLORFUL_FLY pool,
        // clears the tween flag, plays the clear sound once, then calls the callback. With an
        // empty list, the sequence holds only this callback.
        s.AppendCallback(delegate {
            for (int i = 0; i < flyGolist.Count; i++)
            {
                ObjPoolManager.Release(EffectName.COLORFUL_FLY, flyGolist[i]);
            }
            FruitGarden.LevelManager.Instance.SetTweenFlag(false);
            AppFacade.Instance.GetManager<SoundManager>("SoundManager").Play("Sounds/sound_clear_egg", Vector3.zero, 1f, true);
            if (callback != null)
            {
                callback();
            }
        });
        s.Play();
    }

    /// <summary>
    /// 播放动画
    /// </summary>
    /// <param name="name">对象池名称</param>
    /// <param name="point">位置</param>
    /// <param name="callback">回调</param>
    public void PlayAnimation(string name, Vector3 point, Action callback = null)
    {
        // Unlike the particle overloads, the Animation component is read from the root object, and
        // the recorded pool key is the name argument. If the object has no Animation, it stays out
        // of its pool and the callback never runs.
        GameObject go = ObjPoolManager.Get(name);
        go.transform.rotation = Quaternion.identity;
        go.transform.position = point;
        Animation animation = go.GetComponent<Animation>();
        if (animation != null)
        {
            go.transform.position = point;
            animation.Play();
            //添加销毁等待时间
            EffectInfo effectInfo = new EffectInfo();
            effectInfo.callback = callback;
            effectInfo.animation = animation;
            effectInfo.go = go;
            effectInfo.poolName = name;
            m_Releaselist.Add(effectInfo);
        }
    }
    public void PlayAnimation(string name,Vector3 point,Quaternion rotate, Action callback = null)
    {
        GameObject go = ObjPoolManager.Get(name);
        go.transform.position = point;
        go.transform.rotation = Quaternion.identity;
        // The identity reset is overwritten at once by rotate, so the object ends up with exactly
        // the given rotation.
        go.transform.rotation = rotate;
        Animation animation = go.GetComponent<Animation>();
        if (animation != null)
        {
            go.transform.position = point;
            animation.Play();
            //添加销毁等待时间
            EffectInfo effectInfo = new EffectInfo();
            effectInfo.callback = callback;
            effectInfo.animation = animation;
            effectInfo.go = go;
            effectInfo.poolName = name;
            m_Releaselist.Add(effectInfo);
        }
    }
    /// <summary>
    /// 独有分数滚动
    /// </summary>
    /// <param name="content">获得分数</param>
    /// <param name="point">屏幕位置</param>
    public void PopText(string content, Vector3 point)
    {
        // Shows a pooled text under the UI word root at the on-screen spot of a world point. The
        // point goes through the main camera into screen space, then into the canvas's local space
        // using the UI camera.
        GameObject go = ObjPoolManager.Get("PopScore");
        go.transform.SetParent(TTUIRoot.Instance.wordRoot);
        RectTransform canvasRectTransform = TTUIRoot.Instance.Canvas.transform as RectTransform;
        RectTransform itemRectTransform = go.transform as RectTransform;
        Text text = go.GetComponent<Text>();
        Color originalColor = text.color;
        text.text = content;
        Vector2 screenPos = Camera.main.WorldToScreenPoint(point);
        Vector2 canvasPos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRectTransform, screenPos, TTUIRoot.Instance.uiCamera, out canvasPos);

        itemRectTransform.anchoredPosition = canvasPos;
        itemRectTransform.localScale = Vector3.one;
        // Over 1.5 s the text rises 50 canvas units while fading to alpha 0.2. Both tweens have
        // the same length, and the release is attached to the fade.
        Tweener t1 = itemRectTransform.DOAnchorPos(new Vector2(canvasPos.x, canvasPos.y + 50), 1.5f);
        Tweener t2 = text.DOFade(0.2f, 1.5f);
        t2.OnComplete(delegate
        {
            // Restoring the colour before release makes the next reuse start at its original alpha
            // rather than at 0.2.
            text.color = originalColor;
            ObjPoolManager.Release("PopScore", go);
        });
    }

    /// <summary>
    /// 弹出夸赞文字
    /// </summary>
    /// <param name="type">类型夸赞的类型</param>
    /// <param name="callback">回调函数</param>
    public void PopPraiseWord(string effectName, int type = 0, Action callback = null)
    {
        //处理连击
        if (EffectName.COMBO_WORD == effectName)
        {
            // Word prefabs are instantiated on each call and destroyed on completion, not pooled.
            // type indexes ComboWordPrefab, so only 0 to 3 are valid.
            GameObject goCombo = GameObject.Instantiate(ComboWordPrefab[type], TTUIRoot.Instance.wordRoot);
            goCombo.transform.localScale = Vector3.zero;
            goCombo.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 100);
            Tweener t1 = goCombo.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.InOutBack);
            Tweener t2 = goCombo.transform.DOScale(Vector3.one * 0, 0.3f).SetEase(Ease.Linear);
            Tweener t4 = goCombo.GetComponent<Image>().DOFade(0.3f, 0.3f).SetEase(Ease.Linear);
            Sequence s = DOTween.Sequence();
            // Timeline: scale up to full size over 0.3 s, hold 0.5 s, then shrink to zero while
            // fading to alpha 0.3 over 0.3 s. Join runs the fade alongside the shrink, for 1.1 s
            // in all before the object is destroyed and callback runs.
            s.Append(t1).AppendInterval(0.5f).Append(t2).Join(t4);
            s.OnComplete(delegate
            {
                Destroy(goCombo);
                if (callback != null)
                {
                    callback();
                }
            });
            s.Play();
        }
        else if (effectName == EffectName.NO_MATCHES)
        {
            // The no-moves and move-bonus words also set GameState to NONE before showing; the
            // combo word leaves it unchanged. An effectName matching no branch shows nothing and
            // never calls the callback.
            FruitGarden.LevelManager.Instance.GameState = FruitGarden.GameState.NONE;
            GameObject goCombo = GameObject.Instantiate(NoMatchPrefab, TTUIRoot.Instance.wordRoot);
            goCombo.transform.localScale = Vector3.zero;
            goCombo.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 100);
          
            Tweener t1 = goCombo.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.InOutBack);
            Tweener t2 = goCombo.transform.DOScale(Vector3.one * 0, 0.3f).SetEase(Ease.Linear);
            Tweener t4 = goCombo.GetComponent<Image>().DOFade(0.3f, 0.3f).SetEase(Ease.Linear);
            Sequence s = DOTween.Sequence();
            s.Append(t1).AppendInterval(0.5f).Append(t2).Join(t4);
            s.OnComplete(delegate
            {
                Destroy(goCombo);
                if (callback != null)
                {
                    callback();
                }
            });
            s.Play();

        }
        else if (effectName == EffectName.MOVE_BONUS)
        {
            FruitGarden.LevelManager.Instance.GameState = FruitGarden.GameState.NONE;
            GameObject goCombo = GameObject.Instantiate(moveBonusPrefab, TTUIRoot.Instance.wordRoot);
            goCombo.transform.localScale = Vector3.zero;
            goCombo.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 100);

            Tweener t1 = goCombo.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.InOutBack);
            Tweener t2 = goCombo.transform.DOScale(Vector3.one * 0, 0.3f).SetEase(Ease.Linear);
            Tweener t4 = goCombo.GetComponent<Image>().DOFade(0.3f, 0.3f).SetEase(Ease.Linear);
            Sequence s = DOTween.Sequence();
            s.Append(t1).AppendInterval(0.5f).Append(t2).Join(t4);
            s.OnComplete(delegate
            {
                Destroy(goCombo);
                if (callback != null)
                {
                    callback();
                }
            });
            s.Play();
        }
    }

    /// <summary>
    /// 动画飞行
    /// </summary>
    /// <param name="startPos">起始位置</param>
    /// <param name="endPos">终点位置</param>
    /// <param name="item">返回该item</param>
    /// <param name="callback">返回Square信息</param>
    public void DoBonus(Vector3 startPos,Vector3 endPos,FruitGarden.Item item,Action<FruitGarden.Item> callback)
    {
        // Takes a colour-ball flight object from the pool and moves it to endPos in 0.5 s. It then
        // hands item to the callback before returning the object to the pool.
        GameObject fly = ObjPoolManager.Get(EffectName.COLORFUL_FLY);
        fly.transform.position = startPos;
        fly.transform.DOMove(endPos, 0.5f).OnComplete(delegate {
            if (callback != null)
            {
                callback(item);
            }
            ObjPoolManager.Release(EffectName.COLORFUL_FLY, fly);
        });
    }

    void OnDestroy()
    {
        // Clears the singleton only if this instance owns it, so destroying a duplicate leaves the
        // live one reachable.
        if (m_Instance == this)
        {
            m_Instance = null;
        }
    }
}
