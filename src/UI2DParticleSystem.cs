/*
 * Runs a pooled 2D sprite particle emitter on an NGUI panel, driven entirely from Update. Update
 * lazily calls Init, then turns the configured rate and bursts into CreateParticle calls, which
 * reuse or clone the sprite template and hand each particle this system plus the start and stop
 * callbacks. Particles read their random start values and over-lifetime values back through the
 * public Get* methods, all of which route through the static GetLerpValue overloads. The particle
 * callbacks move particles between the active and inactive lists and spawn pooled child emitters.
 * Each child reports its own Stop back through RemoveSubParticleSystem, so it can be pooled again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public enum UI2DParticleSystem_StartValueType
{
	Constant,
	Curve,
	RandomBetweenTwoConstant,
	RandomBetweenTwoCurve,
}

public enum UI2DParticleSystem_COLValueType
{
	Curve,
	RandomBetweenTwoCurve,
}

public enum SpriteAnim_FPSValueType
{
	Constant,
	Curve,
}

[AddComponentMenu("NGUI/Custom/Particle System")]
public class UI2DParticleSystem : MonoBehaviour
{
	#region	Other Setting
	public bool				Loop				=	true;
	public bool				PlayOnAwake			=	true;
	/// <summary>
	/// Length in seconds of one emission cycle; with Loop off, the system stops once RunTime
	/// reaches StartDelay + Duration, and a curve-driven rate is sampled across this period.
	/// </summary>
	public float			Duration;
	public float			StartDelay			=	0f;
	/// <summary>
	/// Cap on the active particle count; both the rate timer and CreateParticle stop producing
	/// particles at this count.
	/// </summary>
	public int				MaxPaticleNumber	=	1000;
	public float			GravityAcc			=	0f;
	/// <summary>
	/// With World, each new particle or child emitter is moved under the panel transform after
	/// placement, so it stops following the emitter.
	/// </summary>
	public ParticleSystemSimulationSpace SimulateSpace = ParticleSystemSimulationSpace.Local;
	#endregion

	#region	Particle Setting

	#region	Start Life Time
	public UI2DParticleSystem_StartValueType	 Particle_Life_Setup_Type;											// 0
	public float			 Particle_Life_Start_Const;																	// 1
	public float			 Particle_Life_End_Const;																	// 2
	public AnimationCurve	 Particle_Life_Start_Curve;																	// 3
	public AnimationCurve	 Particle_Life_End_Curve;																	// 4
	#endregion

	#region	Start Velocity
	public UI2DParticleSystem_StartValueType	 Particle_Velocity_Setup_Type;										// 5
	public float			 Particle_Velocity_Start_Const		=	0f;																// 6
	public float			 Particle_Velocity_End_Const		=	0f;																// 7
	public AnimationCurve	 Particle_Velocity_Start_Curve;																// 8
	public AnimationCurve	 Particle_Velocity_End_Curve;																// 9
	#endregion

	#region	Start Size
	public UI2DParticleSystem_StartValueType	 Particle_Size_Setup_Type;											// 10
	public float			 Particle_Size_Start_Const;																	// 11
	public float			 Particle_Size_End_Const;																	// 12
	public AnimationCurve	 Particle_Size_Start_Curve;																	// 13
	public AnimationCurve	 Particle_Size_End_Curve;																	// 14
	#endregion

	#region	Start Rotation
	public UI2DParticleSystem_StartValueType	 Particle_Rotation_Setup_Type;										// 15
	public float			 Particle_Rotation_Start_Const		=	0f;																// 16
	public float			 Particle_Rotation_End_Const		=	0f;																// 17
	public AnimationCurve	 Particle_Rotation_Start_Curve;																// 18
	public AnimationCurve	 Particle_Rotation_End_Curve;																// 19
	#endregion

	#region	Start Color
	public UI2DParticleSystem_StartValueType	 Particle_Color_Setup_Type;											// 20
	public Color			 Particle_Color_Start_Const			=	Color.white;													// 21
	public Color			 Particle_Color_End_Const			=	Color.white;													// 22
	public Gradient			 Particle_Color_Start_Curve			=	new Gradient();													// 23
	public Gradient			 Particle_Color_End_Curve			=	new Gradient();													// 24
	#endregion
	#endregion

	#region	Emitter Setting
	/// <summary>
	/// x and z bound the random start x, and y and w bound the start y (see GetStartPos).
	/// </summary>
	public Vector4			 Emitter_Position_Mod				=	Vector4.zero;													// 25
	public float			 Emitter_Rate;																				// 26
	public bool				 Emitter_Rate_Setup_Constant		=	true;															// 27
	public AnimationCurve	 Emitter_Rate_Curve;																		// 28
	public float			 Emitter_Angle						=	0f;																// 29
	public float			 Emitter_Angle_Mod					=	0f;																// 30
	/// <summary>
	/// Paired by index with Emitter_Bursts_Count, so both lists must have the same length.
	/// </summary>
	public List<float>		 Emitter_Bursts_Time				=	new List<float>();												// 31
	public List<int>		 Emitter_Bursts_Count				=	new List<int>();												// 32

	#region	VOL
	public UI2DParticleSystem_StartValueType	 VOL_Setup_Type;														// 33
	public bool				 VOL_Enable							=	false;															// 34
	public Vector2			 VOL_Start_Const					=	Vector2.zero;													// 35
	public Vector2			 VOL_End_Const						=	Vector2.zero;													// 36
	public AnimationCurve	 VOL_Start_X_Curve;																			// 37
	public AnimationCurve	 VOL_End_X_Curve;																			// 38
	public AnimationCurve	 VOL_Start_Y_Curve;																			// 39
	public AnimationCurve	 VOL_End_Y_Curve;																			// 40

	#endregion

	#region	FOL
	public UI2DParticleSystem_StartValueType	 FOL_Setup_Type;														// 41
	public bool				 FOL_Enable							=	false;															// 42
	public Vector2			 FOL_Start_Const					=	Vector2.zero;													// 43
	public Vector2			 FOL_End_Const						=	Vector2.zero;													// 44
	public AnimationCurve	 FOL_Start_X_Curve;																			// 45
	public AnimationCurve	 FOL_End_X_Curve;																			// 46
	public AnimationCurve	 FOL_Start_Y_Curve;																			// 47
	public AnimationCurve	 FOL_End_Y_Curve;																			// 48
	#endregion

	#region	SOL
	public UI2DParticleSystem_StartValueType	 SOL_Setup_Type;														// 49
	public bool				 SOL_Enable							=	false;															// 50
	public float			 SOL_Start_Const;																			// 51
	public float			 SOL_End_Const;																				// 52
	public AnimationCurve	 SOL_Start_Curve;																			// 53
	public AnimationCurve	 SOL_End_Curve;																				// 54
	#endregion

	#region	ROS
	public UI2DParticleSystem_StartValueType	 ROL_Setup_Type;														// 55
	public bool				 ROL_Enable							=	false;															// 56
	public float			 ROL_Start_Const					=	0f;																// 57
	public float			 ROL_End_Const						=	0f;																// 58
	public AnimationCurve	 ROL_Start_Curve;																			// 59
	public AnimationCurve	 ROL_End_Curve;																				// 60
	#endregion

	#region Particle Spawner
	/// <summary>
	/// Only one birth emitter and one death emitter are ever used: slot 0 wins whenever it is set,
	/// and slot 1 is used only when slot 0 is null.
	/// </summary>
	public UI2DParticleSystem BirthEmitter0;
	public UI2DParticleSystem BirthEmitter1;
	public UI2DParticleSystem DeathEmitter0;
	public UI2DParticleSystem DeathEmitter1;
	#endregion
	#endregion

	#region	Template
	public UIAtlas			Atlas								=	null;														// 61
	public UISprite			SpriteTemplate						=	null;														// 62
	public int				Depth;																							// 63
	#endregion

	#region	COL
	public UI2DParticleSystem_COLValueType	 COL_Setup_Type;															// 64
	public bool				 COL_Enable							=	true;															// 65
	public Gradient			 COL_Start_Curve;																			// 66
	public Gradient			 COL_End_Curve;																				// 67
	#endregion

	#region Sprite Anim
	public string			SpriteAnim_NamePerfix				=	string.Empty;												// 68
	public SpriteAnim_FPSValueType SpriteAnim_FPS_Type;																	// 69
	public int				SpriteAnim_FPS						=	1;															// 70
	public AnimationCurve	SpriteAnim_Curve;																				// 71
	public bool				SpriteAnim_Loop						=	false;														// 72
	public bool				SpriteAnim_Single					=	true;														// 73
	public bool				SpriteAnim_PerfectPixel;
	#endregion

	#region	Pool
	/// <summary>
	/// Every particle this system spawned is in exactly one of these two lists; the inactive list
	/// is reused front-first before any new clone is made.
	/// </summary>
	private List<UI2DParticle>			mParticleActivePool;
	private List<UI2DParticle>			mParticleInactivePool;

	/// <summary>
	/// These lists exist only for emitter slots that were set when Init ran; elsewhere they stay
	/// null, which is why every use checks for null.
	/// </summary>
	private List<UI2DParticleSystem>	mBirth0ActivePool;
	private List<UI2DParticleSystem>	mBirth1ActivePool;
	private List<UI2DParticleSystem>	mDeath0ActivePool;
	private List<UI2DParticleSystem>	mDeath1ActivePool;

	private List<UI2DParticleSystem>	mBirth0InactivePool;
	private List<UI2DParticleSystem>	mBirth1InactivePool;
	private List<UI2DParticleSystem>	mDeath0InactivePool;
	private List<UI2DParticleSystem>	mDeath1InactivePool;
	#endregion

	/// <summary>
	/// Callback given to Play; Stop invokes it only on child systems, where it returns the child to
	/// its parent's pool.
	/// </summary>
	private Action<UI2DParticleSystem> OnStop;

	private bool		mInit					=	false;
	private float		mRunTime				=	0f;
	private float		mCreateParticleTimeCount=	0f;
	private bool		mIsPlaying				=	false;
	private GameObject	mGO						=	null;
	private Transform	mTrans					=	null;
	private Transform	mPanelTrans				=	null;
	/// <summary>
	/// When set, replaces the UIPanel ancestor as the parent used for World simulation space.
	/// </summary>
	public	Transform	mWorldTrans				=	null;

	/// <summary>
	/// Set only on children spawned by another system; a non-null value is what lets Stop report
	/// back through OnStop.
	/// </summary>
	private UI2DParticleSystem mMainParticleSystem = null;

	#region	Property
	public bool IsPlaying			{ get { return mIsPlaying; }}
	public float RunTime			{ get { return mRunTime; }}
	public GameObject MyGO			{ get { return mGO; }}
	#endregion
	
	/// <summary>
	/// Hides the template right away so the template sprite itself is never drawn; it is later kept
	/// only as the first pooled particle.
	/// </summary>
	void Awake()
	{
		mIsPlaying	=	false;
		if (PlayOnAwake)
		{
			mIsPlaying	=	true;
		}
		
		if (SpriteTemplate != null)
		{
			SpriteTemplate.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Lazy one-time setup, called at the top of every Update, so the pools exist before any
	/// emission and only the lists for configured child emitters get created.
	/// </summary>
	void Init()
	{
		if (!mInit)
		{
			UnityEngine.Random.seed	= System.DateTime.Now.Millisecond;
			mGO					= gameObject;
			mTrans				= transform;
			UIPanel parentPanel	= GetComponentInParent<UIPanel>();
			mPanelTrans			= (mWorldTrans != null) ? mWorldTrans : (parentPanel != null ? parentPanel.transform : null);
			if (mPanelTrans == null)
			{
				Debug.LogError("ParticleSystem Need UIPanel Parent.");
			}
			
			mParticleActivePool = new List<UI2DParticle>();
			mParticleInactivePool = new List<UI2DParticle>();
			
			// init sub particle system pool
			if (BirthEmitter0 != null)
			{
				mBirth0ActivePool	= new List<UI2DParticleSystem>();
				mBirth0InactivePool	= new List<UI2DParticleSystem>();
			}
			if (BirthEmitter1 != null)
			{
				mBirth1ActivePool	= new List<UI2DParticleSystem>();
				mBirth1InactivePool	= new List<UI2DParticleSystem>();
			}
			if (DeathEmitter0 != null)
			{
				mDeath0ActivePool	= new List<UI2DParticleSystem>();
				mDeath0InactivePool	= new List<UI2DParticleSystem>();
			}
			if (DeathEmitter1 != null)
			{
				mDeath1ActivePool	= new List<UI2DParticleSystem>();
				mDeath1InactivePool	= new List<UI2DParticleSystem>();
			}
			
			// Gives the template the components CreateParticle expects, initializes it, and puts
			// it into the inactive pool, so the first particle reuses the template instead of
			// cloning it.
			if (SpriteTemplate != null)
			{
				GameObject templateGameObject = SpriteTemplate.gameObject;
				if (templateGameObject.GetComponent<UISprite>() == null)
				{
					templateGameObject.AddComponent<UISprite>();
				}
				
				UI2DParticle particle = templateGameObject.GetComponent<UI2DParticle>();
				if (particle == null)
				{
					particle = templateGameObject.AddComponent<UI2DParticle>();
				}
				
				particle.Init();
				
				templateGameObject.name = "particle";
				templateGameObject.SetActive(false);
				mParticleInactivePool.Add(particle);
			}
			
			
			mInit = true;
		}
	}

	/// <summary>
	/// Order matters: the delay is checked before the non-loop end, and both are checked before any
	/// spawning, so nothing is emitted before StartDelay or after the final cycle.
	/// </summary>
	public void Update() 
	{
		Init();
		if (!mIsPlaying)
		{
			return;
		}
		
		mRunTime	+= Time.deltaTime;
		
		if (mRunTime < StartDelay)
		{
			return;
		}
		
		float runTimeBeOverdue = Duration + StartDelay;
		
		if (!Loop && mRunTime >= runTimeBeOverdue)
		{
			Stop(false);
			return;
		}
		
		// Position within the current cycle. Example: Duration 2, StartDelay 0.5 and RunTime 3.1
		// give (2.6 % 2) = 0.6, so the curve is sampled at 0.6 / 2 = 0.3.
		float emitter_Rate	= (mRunTime - StartDelay) % Duration;
		float _deltaTime	= Emitter_Rate_Setup_Constant
							? Emitter_Rate
							: Emitter_Rate_Curve.Evaluate(Mathf.Clamp01(emitter_Rate / Duration));
		// Turns particles per second into seconds per particle; a rate of 20 gives 0.05.
		_deltaTime			= 1f / _deltaTime;

		// Time is banked only while below the cap, so no backlog of spawns builds up while the
		// system is full.
		if (mParticleActivePool.Count < MaxPaticleNumber)
		{
			mCreateParticleTimeCount += Time.deltaTime;
		}


		// Emits as many particles as the banked time pays for and keeps the remainder. Example: an
		// interval of 0.05 and a banked 0.12 spawn two particles and leave 0.02 for the next
		// frame.
		while(mCreateParticleTimeCount >= _deltaTime)
		{
			mCreateParticleTimeCount -= _deltaTime;
			
			UI2DParticle particle = CreateParticle();
			if (particle == null)
			{
				break;
			}
			particle.Play();
		}

		// Checks every burst entry each frame; an entry whose time the cycle position has just passed
		// this frame spawns its paired count, stopping early when CreateParticle returns null.
		for (int ii = 0; ii < Emitter_Bursts_Time.Count; ++ii)
		{
			if (emitter_Rate >= Emitter_Bursts_Time[ii] && emitter_Rate - Time.deltaTime < Emitter_Bursts_Time[ii])
			{
				for (int jj = 0; jj < Emitter_Bursts_Count[ii]; ++jj)
				{
					UI2DParticle particle = CreateParticle();
					if (particle == null)
					{
						break;
					}
					particle.Play();
				}
			}
		}
	}

	/// <summary>
	/// Returns null when the active count is at MaxPaticleNumber, or when the pool is empty and
	/// there is no template to clone. Otherwise the particle is appended to the active list.
	/// </summary>
	private UI2DParticle CreateParticle()
	{
		if (mParticleActivePool.Count >= MaxPaticleNumber)
		{
			return null;
		}
		
		GameObject	p_go;
		bool		newObject = false;
		if ( mParticleInactivePool.Count > 0 )
		{
			p_go	= mParticleInactivePool[0].GetGO();
			
			mParticleInactivePool.RemoveAt(0);
		}
		else
		{
			if (SpriteTemplate == null)
			{
				return null;
			}

			// The template is inactive, so a clone starts inactive too; it is activated explicitly
			// on the next lines.
			p_go		= GameObject.Instantiate(SpriteTemplate.gameObject) as GameObject;
			p_go.name	= "particle";
			p_go.SetActive(true);
			newObject	= true;
		}
		
		p_go.layer			= mGO.layer;
		Transform p_Trans	= p_go.GetComponent<Transform>();
		// The particle is parented to the emitter and its local pose is reset before Setup, so it
		// starts at the emitter's own position.
		p_Trans.parent		= mTrans;
		p_Trans.localPosition	= Vector3.zero;
		p_Trans.localRotation	= Quaternion.identity;
		p_Trans.localScale		= Vector3.one;
		p_go.hideFlags			= HideFlags.DontSave;
		
		UI2DParticle particle = p_go.GetComponent<UI2DParticle>();
		// Pooled particles were already initialized when they were first created, or in Init for
		// the template, so only fresh clones need Init.
		if (newObject)
		{
			particle.Init();
		}
		particle.Setup(this, OnParticleStart, OnParticleStop);
		
		if (SimulateSpace == ParticleSystemSimulationSpace.World)
		{
			// Setting Transform.parent keeps the world pose, so the particle stays where it was
			// placed but no longer moves with the emitter.
			p_Trans.parent	= mPanelTrans;
		}
		
		mParticleActivePool.Add( particle );
		
		return particle;
	}

	/// <summary>
	/// Picks the template and pool pair for a birth or death spawn and returns null when neither
	/// slot of that kind is set, so callers must check for null.
	/// </summary>
	private UI2DParticleSystem CreateSubParticleSystem(bool isBirth, Transform parent)
	{
		if (isBirth)
		{
			// Select birth emitter
			if (BirthEmitter0 != null)
			{
				return CreateSubParticleSystem(BirthEmitter0.gameObject, parent, ref mBirth0ActivePool, ref mBirth0InactivePool);
			}
			else if (BirthEmitter1 != null)
			{
				return CreateSubParticleSystem(BirthEmitter1.gameObject, parent, ref mBirth1ActivePool, ref mBirth1InactivePool);
			}
			else
			{
				return null;
			}
		}
		else
		{
			// Select death emitter
			if (DeathEmitter0 != null)
			{
				return CreateSubParticleSystem(DeathEmitter0.gameObject, parent, ref mDeath0ActivePool, ref mDeath0InactivePool);
			}
			else if (DeathEmitter1 != null)
			{
				return CreateSubParticleSystem(DeathEmitter1.gameObject, parent, ref mDeath1ActivePool, ref mDeath1InactivePool);
			}
			else
			{
				return null;
			}
		}
	}

	/// <summary>
	/// Reuses the oldest pooled child or clones the template. The child is placed as a sibling of
	/// the given transform, with the same local position, rotation and scale.
	/// </summary>
	private UI2DParticleSystem CreateSubParticleSystem(GameObject template, Transform parent, ref List<UI2DParticleSystem> activelist, ref List<UI2DParticleSystem> inactivelist)
	{
		GameObject	p_go;
		if ( inactivelist.Count > 0 )
		{
			p_go	= inactivelist[0].gameObject;
			inactivelist.RemoveAt( 0 );
		}
		else
		{
			p_go	= GameObject.Instantiate(template) as GameObject;
			p_go.hideFlags = HideFlags.DontSave;
		}

		p_go.layer	= mGO.layer;
		p_go.SetActive(true);

		Transform	p_Trans	= p_go.transform;
		p_Trans.parent		= parent.parent;
		p_Trans.localPosition=parent.localPosition;
		p_Trans.localRotation=parent.localRotation;
		p_Trans.localScale	= parent.localScale;

		UI2DParticleSystem particle_sprite = p_go.GetComponent<UI2DParticleSystem>() as UI2DParticleSystem;
		// Linking the child to this system is what makes its Stop call OnStop, which returns it to
		// this pool.
		particle_sprite.mMainParticleSystem = this;
		
		if (particle_sprite.SimulateSpace == ParticleSystemSimulationSpace.World)
		{
			p_Trans.parent	= mPanelTrans;
		}
		
		activelist.Add( particle_sprite );

		return particle_sprite;
	}

	public void Play()
	{
		Play(null);
	}

	/// <summary>
	/// Passing null clears any earlier callback; the run time is not reset here, so a stopped
	/// system restarts from the start delay only because Stop zeroed it.
	/// </summary>
	public void Play(Action<UI2DParticleSystem> onStop)
	{
		mIsPlaying	= true;
		OnStop = onStop;
	}

	/// <summary>
	/// Without stopNow, particles already alive keep running to the end of their lives; only new
	/// emission ends. With stopNow, particles and children are pulled back into the pools at once.
	/// </summary>
	public void Stop(bool stopNow)
	{
		mIsPlaying		= false;
		mRunTime		= 0;
		mCreateParticleTimeCount = 0f;

		if (mMainParticleSystem != null && OnStop != null)
		{
			OnStop(this);
		}

		if (stopNow)
		{
			RemoveAllParticle();
			RemoveAllSubParticleSystem();
		}
	}

	/// <summary>
	/// Each loop ends only because a child's Stop calls its OnStop, which is
	/// RemoveSubParticleSystem, and that removes the child from the list at index 0.
	/// </summary>
	private void RemoveAllSubParticleSystem()
	{
		if (mBirth0ActivePool != null)
		{
			while(mBirth0ActivePool.Count > 0)
			{
				mBirth0ActivePool[0].Stop(true);
			}
		}
		if (mBirth1ActivePool != null)
		{
			while(mBirth1ActivePool.Count > 0)
			{
				mBirth1ActivePool[0].Stop(true);
			}
		}
		if (mDeath0ActivePool != null)
		{
			while(mDeath0ActivePool.Count > 0)
			{
				mDeath0ActivePool[0].Stop(true);
			}
		}
		if (mDeath1ActivePool != null)
		{
			while(mDeath1ActivePool.Count > 0)
			{
				mDeath1ActivePool[0].Stop(true);
			}
		}
	}

	/// <summary>
	/// Checks all four pools because the callback does not say which pool the child came from.
	/// </summary>
	private void RemoveSubParticleSystem(UI2DParticleSystem ps)
	{
		if (mBirth0ActivePool != null && mBirth0ActivePool.Contains(ps))
		{
			mBirth0ActivePool.Remove(ps);
			mBirth0InactivePool.Add(ps);
		}
		if (mBirth1ActivePool != null && mBirth1ActivePool.Contains(ps))
		{
			mBirth1ActivePool.Remove(ps);
			mBirth1InactivePool.Add(ps);
		}
		if (mDeath0ActivePool != null && mDeath0ActivePool.Contains(ps))
		{
			mDeath0ActivePool.Remove(ps);
			mDeath0InactivePool.Add(ps);
		}
		if (mDeath1ActivePool != null && mDeath1ActivePool.Contains(ps))
		{
			mDeath1ActivePool.Remove(ps);
			mDeath1InactivePool.Add(ps);
		}
	}

	/// <summary>
	/// The loop ends only when each particle's Stop leads to its removal from mParticleActivePool,
	/// which RemoveParticle does through the stop callback passed in Setup.
	/// </summary>
	private void RemoveAllParticle()
	{
		if (mParticleActivePool != null)
		{
			while(mParticleActivePool.Count > 0)
			{
				mParticleActivePool[0].Stop();
			}
		}
	}

	public void RemoveParticle(UI2DParticle particle)
	{
		// Move it to inactive pool
		mParticleActivePool.Remove( particle );
		mParticleInactivePool.Add( particle );
	}

	/// <summary>
	/// Runs as each particle starts; the birth child is placed at the particle's transform and
	/// returns to the pool when it stops.
	/// </summary>
	private void OnParticleStart(UI2DParticle particle)
	{
		UI2DParticleSystem _ps = CreateSubParticleSystem(true, particle.GetTransform());
		if (_ps != null) _ps.Play(RemoveSubParticleSystem);
	}

	/// <summary>
	/// The particle is pooled first, then a death child is spawned at the position where it ended.
	/// </summary>
	private void OnParticleStop(UI2DParticle particle)
	{
		RemoveParticle(particle);

		UI2DParticleSystem _ps = CreateSubParticleSystem(false, particle.GetTransform());
		if (_ps != null) _ps.Play(RemoveSubParticleSystem);
	}

	/// <summary>
	/// Stop(true) runs first, so live particles and children are moved into the inactive lists
	/// before those lists' GameObjects are destroyed; the active lists are then cleared of anything
	/// still left.
	/// </summary>
	void OnDestroy()
	{
		Stop(true);

		if (mParticleInactivePool != null)
		{
			for (int ii = 0; ii < mParticleInactivePool.Count; ++ii)
			{
				DestroyImmediate(mParticleInactivePool[ii].MyGO);
			}
			mParticleInactivePool.Clear();
		}
		if (mBirth0InactivePool != null)
		{
			for (int ii = 0; ii < mBirth0InactivePool.Count; ++ii)
			{
				DestroyImmediate(mBirth0InactivePool[ii].MyGO);
			}
			mBirth0InactivePool.Clear();
		}
		if (mBirth1InactivePool != null)
		{
			for (int ii = 0; ii < mBirth1InactivePool.Count; ++ii)
			{
				DestroyImmediate(mBirth1InactivePool[ii].MyGO);
			}
			mBirth1InactivePool.Clear();
		}
		if (mDeath0InactivePool != null)
		{
			for (int ii = 0; ii < mDeath0InactivePool.Count; ++ii)
			{
				DestroyImmediate(mDeath0InactivePool[ii].MyGO);
			}
			mDeath0InactivePool.Clear();
		}
		if (mDeath1InactivePool != null)
		{
			for (int ii = 0; ii < mDeath1InactivePool.Count; ++ii)
			{
				DestroyImmediate(mDeath1InactivePool[ii].MyGO);
			}
			mDeath1InactivePool.Clear();
		}
		
		if (mParticleActivePool != null)
		{
			for (int ii = 0; ii < mParticleActivePool.Count; ++ii)
			{
				DestroyImmediate(mParticleActivePool[ii].MyGO);
			}
			mParticleActivePool.Clear();
		}
		if (mBirth0ActivePool != null)
		{
			for (int ii = 0; ii < mBirth0ActivePool.Count; ++ii)
			{
				DestroyImmediate(mBirth0ActivePool[ii].MyGO);
			}
			mBirth0ActivePool.Clear();
		}
		if (mBirth1ActivePool != null)
		{
			for (int ii = 0; ii < mBirth1ActivePool.Count; ++ii)
			{
				DestroyImmediate(mBirth1ActivePool[ii].MyGO);
			}
			mBirth1ActivePool.Clear();
		}
		if (mDeath0ActivePool != null)
		{
			for (int ii = 0; ii < mDeath0ActivePool.Count; ++ii)
			{
				DestroyImmediate(mDeath0ActivePool[ii].MyGO);
			}
			mDeath0ActivePool.Clear();
		}
		if (mDeath1ActivePool != null)
		{
			for (int ii = 0; ii < mDeath1ActivePool.Count; ++ii)
			{
				DestroyImmediate(mDeath1ActivePool[ii].MyGO);
			}
			mDeath1ActivePool.Clear();
		}
	}

	#region Random
	/// <summary>
	/// Example: Emitter_Position_Mod (-10, 0, 10, 5) gives x in [-10, 10] and y in [0, 5].
	/// </summary>
	public Vector3 GetStartPos()
	{
		Vector3 pos = Vector3.zero;
		pos.x = GetRandValue(Emitter_Position_Mod.x, Emitter_Position_Mod.z);
		pos.y = GetRandValue(Emitter_Position_Mod.y, Emitter_Position_Mod.w);
		return pos;
	}

	/// <summary>
	/// The start getters pass a random step, so Curve mode samples the curve at a random point; a
	/// curve from 0 to 10 sampled at 0.3 gives 3.
	/// </summary>
	public float GetStartLifeTime()
	{
		return GetLerpValue(Particle_Life_Setup_Type, Particle_Life_Start_Const, Particle_Life_End_Const,
							 Particle_Life_Start_Curve, Particle_Life_End_Curve, Random01());
	}

	public float GetStartVelocity()
	{
		return GetLerpValue(Particle_Velocity_Setup_Type, Particle_Velocity_Start_Const, Particle_Velocity_End_Const,
							Particle_Velocity_Start_Curve, Particle_Velocity_End_Curve, Random01());
	}

	public float GetStartSize()
	{
		return GetLerpValue(Particle_Size_Setup_Type, Particle_Size_Start_Const, Particle_Size_End_Const,
							Particle_Size_Start_Curve, Particle_Size_End_Curve, Random01());
	}

	public float GetStartRotation()
	{
		return GetLerpValue(Particle_Rotation_Setup_Type, Particle_Rotation_Start_Const, Particle_Rotation_End_Const,
							Particle_Rotation_Start_Curve, Particle_Rotation_End_Curve, Random01());
	}

	public Color GetStartColor()
	{
		return GetLerpValue(Particle_Color_Setup_Type, Particle_Color_Start_Const, Particle_Color_End_Const,
							Particle_Color_Start_Curve, Particle_Color_End_Curve, Random01());
	}

	/// <summary>
	/// Picks a random angle within Emitter_Angle ± Emitter_Angle_Mod degrees and returns a unit
	/// vector. Example: 90 ± 30 gives 60 to 120 degrees; at exactly 90 the result is (0, 1).
	/// </summary>
	public Vector2 GetStartSpeedDir()
	{
		float angle = UnityEngine.Random.Range(Emitter_Angle - Emitter_Angle_Mod, Emitter_Angle + Emitter_Angle_Mod) * Mathf.Deg2Rad;
		
		Vector2 dir;
		dir.x = Mathf.Cos(angle);
		dir.y = Mathf.Sin(angle);

		return dir;
	}
	/// <summary>
	/// Sampled once with a random step rather than a lifetime step, so each particle gets one fixed
	/// value.
	/// </summary>
	public Vector2 GetVOL()
	{
		if (VOL_Enable)
		{
			return GetLerpValue(VOL_Setup_Type, VOL_Start_Const, VOL_End_Const, VOL_Start_X_Curve, VOL_End_X_Curve, VOL_Start_Y_Curve, VOL_End_Y_Curve, Random01());
		}
		else
		{
			return Vector2.zero;
		}
	}
	public Vector2 GetFOL(float step)
	{
		if (FOL_Enable)
		{
			return GetLerpValue(FOL_Setup_Type, FOL_Start_Const, FOL_End_Const, FOL_Start_X_Curve, FOL_End_X_Curve, FOL_Start_Y_Curve, FOL_End_Y_Curve, step);
		}
		else
		{
			return Vector2.zero;
		}
	}
	/// <summary>
	/// Returns 1 rather than 0 when disabled; ROL returns 0 and COL returns white.
	/// </summary>
	public float GetSOL(float step)
	{
		if (SOL_Enable)
		{
			return GetLerpValue(SOL_Setup_Type, SOL_Start_Const, SOL_End_Const, SOL_Start_Curve, SOL_End_Curve, step);
		}
		else
		{
			return 1f;
		}
	}
	public float GetROL(float step)
	{
		if (ROL_Enable)
		{
			return GetLerpValue(ROL_Setup_Type, ROL_Start_Const, ROL_End_Const, ROL_Start_Curve, ROL_End_Curve, step);
		}
		else
		{
			return 0;
		}
	}
	public Color GetCOL(float step)
	{
		if (COL_Enable)
		{
			return GetLerpValue(COL_Setup_Type, COL_Start_Curve, COL_End_Curve, step);
		}
		else
		{
			return Color.white;
		}
	}
	public float GetSpriteAnimFPS(float step)
	{
		return GetLerpValue(SpriteAnim_FPS_Type, SpriteAnim_FPS, SpriteAnim_Curve, step);
	}


	/// <summary>
	/// Unity's float Random.Range includes both ends, so 0 and 1 are both possible.
	/// </summary>
	public static float Random01()
	{
		return UnityEngine.Random.Range(0f, 1f);
	}

	// lerp between start and end
	public static float GetLerpValue(float start, float end, float step)
	{
		return Mathf.Lerp(start, end, step);
	}
	public static Vector2 GetLerpValue(Vector2 start, Vector2 end, float step)
	{
		return Vector2.Lerp(start, end, step);
	}
	public static Color GetLerpValue(Color start, Color end, float step)
	{
		return Color.Lerp(start, end, step);
	}

	/// <summary>
	/// Uniform random point between the two ends, which may be given in either order.
	/// </summary>
	public static float GetRandValue(float start, float end)
	{
		return GetLerpValue(start, end, Random01());
	}
	public static Vector2 GetRandValue(Vector2 start, Vector2 end)
	{
		return GetLerpValue(start, end, Random01());
	}
	public static Color GetRandValue(Color start, Color end)
	{
		return GetLerpValue(start, end, Random01());
	}
	
	/// <summary>
	/// Shared by all scalar start and over-lifetime values. Constant ignores step; Curve reads only
	/// the start curve; RandomBetweenTwoConstant ignores step and the curves; RandomBetweenTwoCurve
	/// evaluates both curves at step, then picks randomly between them.
	/// </summary>
	public static float GetLerpValue(UI2DParticleSystem_StartValueType t, float startConst, float endConst, AnimationCurve startCurve, AnimationCurve endCurve, float step)
	{
		switch (t)
		{
			case UI2DParticleSystem_StartValueType.Constant:
				return startConst;
			case UI2DParticleSystem_StartValueType.Curve:
				return startCurve.Evaluate(step);
			case UI2DParticleSystem_StartValueType.RandomBetweenTwoConstant:
				return GetRandValue(startConst, endConst);
			case UI2DParticleSystem_StartValueType.RandomBetweenTwoCurve:
				return GetRandValue(startCurve.Evaluate(step), endCurve.Evaluate(step));
			default:
				return 0f;
		}
	}
	/// <summary>
	/// Any value other than Constant or Curve gives 0 frames per second.
	/// </summary>
	public static float GetLerpValue(SpriteAnim_FPSValueType t, float Constant, AnimationCurve Curve, float step)
	{
		switch (t)
		{
			case SpriteAnim_FPSValueType.Constant:
				return Constant;
			case SpriteAnim_FPSValueType.Curve:
				return Curve.Evaluate(step);
			default:
				return 0f;
		}
	}

	/// <summary>
	/// Like the scalar form, but with separate x and y curves; a type not handled here leaves the
	/// result at zero.
	/// </summary>
	public static Vector2 GetLerpValue(UI2DParticleSystem_StartValueType t, Vector2 startConst, Vector2 endConst, AnimationCurve startXCurve, AnimationCurve endXCurve, AnimationCurve startYCurve, AnimationCurve endYCurve, float step)
	{
		Vector2 result = Vector2.zero;
		switch (t)
		{
			case UI2DParticleSystem_StartValueType.Constant:
				result = startConst;
				break;
			case UI2DParticleSystem_StartValueType.Curve:
				result.x = startXCurve.Evaluate(step);
				result.y = startYCurve.Evaluate(step);
				break;
			case UI2DParticleSystem_StartValueType.RandomBetweenTwoConstant:
				result = GetRandValue(startConst, endConst);
				break;
			case UI2DParticleSystem_StartValueType.RandomBetweenTwoCurve:
				Vector2 startCurveResult;
				startCurveResult.x = startXCurve.Evaluate(step);
				startCurveResult.y = startYCurve.Evaluate(step);
				Vector2 endCurveResult;
				endCurveResult.x = endXCurve.Evaluate(step);
				endCurveResult.y = endYCurve.Evaluate(step);
				result = GetRandValue(startCurveResult, endCurveResult);
				break;
		}
		return result;
	}

	/// <summary>
	/// Only the gradient modes are handled; any other value gives white.
	/// </summary>
	public static Color GetLerpValue(UI2DParticleSystem_COLValueType t, Gradient startCurve, Gradient endCurve, float step)
	{
		switch (t)
		{
			case UI2DParticleSystem_COLValueType.Curve:
				return startCurve.Evaluate(step);
			case UI2DParticleSystem_COLValueType.RandomBetweenTwoCurve:
				return GetRandValue(startCurve.Evaluate(step), endCurve.Evaluate(step));
			default:
				return Color.white;
		}
	}

	/// <summary>
	/// Colour counterpart of the scalar form, using gradients in place of curves; unhandled types
	/// give white.
	/// </summary>
	public static Color GetLerpValue(UI2DParticleSystem_StartValueType t, Color startConst, Color endConst, Gradient startCurve, Gradient endCurve, float step)
	{
		switch (t)
		{
			case UI2DParticleSystem_StartValueType.Constant:
				return startConst;
			case UI2DParticleSystem_StartValueType.Curve:
				return startCurve.Evaluate(step);
			case UI2DParticleSystem_StartValueType.RandomBetweenTwoConstant:
				return GetRandValue(startConst, endConst);
			case UI2DParticleSystem_StartValueType.RandomBetweenTwoCurve:
				return GetRandValue(startCurve.Evaluate(step), endCurve.Evaluate(step));
			default:
				return Color.white;
		}
	}
	#endregion
}
