/*
 * Drives one sprite particle from the settings of its parent particle system. Init must run first
 * to cache the object, transform and sprite. Setup then pulls the starting values from the system
 * and applies one step at once. After that, every Update samples the system's over-life curves at
 * the elapsed share of the lifetime and moves, turns, scales, tints and flips the sprite frames.
 * When the lifetime runs out, Stop hides the object and invokes the end callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UI2DParticle : MonoBehaviour
{
	GameObject mGO;
	Transform mTrans;
	UISprite mSprite;

	UI2DParticleSystem mParticleSystem;
	float mLifeMax;
	float mLifeElapse;
	Vector2 mStartSpeed = Vector2.zero;
	/// <summary>
	/// Accumulated every frame by the force curve, so it acts like an acceleration added on top of
	/// the start speed.
	/// </summary>
	Vector2 mSpeedOverForce = Vector2.zero;
	Color mStartColor = Color.white;
	Color mColorOverLife = Color.white;
	float mStartSize;
	float mSizeOverLife;
	float mStartRotation;
	float mRotationOverLife;

	// <----- OnCallBack
	Action<UI2DParticle> OnStartCB;
	Action<UI2DParticle> OnEndCB;

	bool mSpriteAnimLoop;
	bool mSpriteMakePerfectPixel;
	float mSpriteAnimDelta;
	int mSpriteAnimIndex;
	List<string> mSpriteNames = new List<string>();

	public GameObject MyGO {
		get { return mGO; }
	}

	public void Init()
	{
		mGO = gameObject;
		mTrans = transform;
		mSprite = GetComponent<UISprite>();
	}

	public void Setup(UI2DParticleSystem system,  Action<UI2DParticle> onStartCB,  Action<UI2DParticle> onEndCB)
	{
		mParticleSystem = system;
		// Start values must be set before the curves are sampled, and one state step follows so
		// the particle already shows its first pose.
		SetStartValue();
		SetOverLifeValue();
		SetParticleState();

		OnStartCB = onStartCB;
		OnEndCB = onEndCB;
	}

	void Update()
	{
		// A maximum life of zero keeps the particle alive until it is stopped from outside.
		if (mLifeElapse < mLifeMax || mLifeMax == 0) {
			SetOverLifeValue();
			SetParticleState();
		}
		else {
			Stop();
		}
	}

	void SetStartValue()
	{
		mSpriteAnimLoop = mParticleSystem.SpriteAnim_Loop;
		mSpriteMakePerfectPixel = mParticleSystem.SpriteAnim_PerfectPixel;
		RebuildSpriteList();

		mSprite.depth = mParticleSystem.Depth;
		if (mSpriteNames.Count > 0)
			mSprite.spriteName = mSpriteNames[0];
		else {
			mSprite.spriteName = null;
			Debug.LogError("UI ParticleSystem Error : Particle Sprite Name = null.");
		}
		if (mSpriteMakePerfectPixel) {
			mSprite.MakePixelPerfect();
		}


		mStartRotation = mParticleSystem.GetStartRotation();
		mTrans.localPosition = mParticleSystem.GetStartPos();
		mTrans.localRotation = Quaternion.Euler(0, 0, mStartRotation);

		mLifeMax = mParticleSystem.GetStartLifeTime();
		mLifeElapse = 0;
		mSpeedOverForce = Vector2.zero;
		mSpriteAnimDelta = 0;
		// Speed times direction, plus the velocity from the system's GetVOL.
		mStartSpeed = mParticleSystem.GetStartVelocity() * mParticleSystem.GetStartSpeedDir()  + mParticleSystem.GetVOL();

		mStartColor = mParticleSystem.GetStartColor();

		mStartSize = mParticleSystem.GetStartSize();
	}

	// The share of its life the particle has lived: 0.5 seconds elapsed of a 2 second life gives
	// 0.25. A life of 0 (kept alive until stopped) stays at 0, so the curves hold their start values.
	float RateInLife()
	{
		return mLifeMax > 0 ? mLifeElapse / mLifeMax : 0;
	}

	void SetOverLifeValue()
	{
		float rateInLife = RateInLife();
		mSpeedOverForce += mParticleSystem.GetFOL(rateInLife);
		mColorOverLife = mParticleSystem.GetCOL(rateInLife);
		mSizeOverLife = mParticleSystem.GetSOL(rateInLife);
		mRotationOverLife = mParticleSystem.GetROL(rateInLife);
	}

	void SetParticleState()
	{
		float deltaTime = 0;
		deltaTime += Time.deltaTime;
		mLifeElapse += deltaTime;
		
		mTrans.Translate((mStartSpeed + mSpeedOverForce) * deltaTime);
		// This turn is applied once per frame and is not scaled by deltaTime.
		mTrans.localRotation *= Quaternion.Euler (0, 0, mRotationOverLife);
		
		// A start size of 2 with a curve value of 0.5 gives a scale of 1 on x and y, while z is
		// kept.
		float size = mStartSize * mSizeOverLife;
		mTrans.localScale = new Vector3 (size, size, mTrans.localScale.z);

		mSprite.color = mStartColor * mColorOverLife;

		if (mSpriteNames.Count > 1) {
			mSpriteAnimDelta += deltaTime;
			// At 10 fps the frame interval is 0.1 seconds. Subtracting it keeps the leftover time,
			// so slow frames don't lose animation time.
			float spriteDeltaTime = 1f / mParticleSystem.GetSpriteAnimFPS(RateInLife());
			if (mSpriteAnimDelta >= spriteDeltaTime) {
				mSpriteAnimDelta -= spriteDeltaTime;
				mSpriteAnimIndex++;
				// Without looping, the animation holds on the last frame.
				if (mSpriteAnimIndex >= mSpriteNames.Count) {
					if (mSpriteAnimLoop)
						mSpriteAnimIndex = 0;
					else
						mSpriteAnimIndex = mSpriteNames.Count - 1;
				}
				mSprite.spriteName = mSpriteNames[mSpriteAnimIndex];
				if (mSpriteMakePerfectPixel) {
					mSprite.MakePixelPerfect();
				}
			}
		}
	}

	public void Play()
	{
		gameObject.SetActive(true);
		if (OnStartCB != null)
			OnStartCB(this);
	}

	public void Stop()
	{
		gameObject.SetActive(false);
		if (OnEndCB != null)
			OnEndCB(this);
	}

	public GameObject GetGO()
	{
		return mGO;
	}
	
	public Transform GetTransform()
	{
		return mTrans;
	}

	/// <summary>
	/// Collects the atlas sprites matching the prefix, or only the current sprite, then sorts them
	/// by name to fix the frame order. With no sprite or atlas, the list stays empty.
	/// </summary>
	void RebuildSpriteList()
	{
		mSpriteNames.Clear();
		if (mSprite != null && mSprite.atlas != null) {
			if (!mParticleSystem.SpriteAnim_Single) {
				List<UISpriteData> spriteList = mSprite.atlas.spriteList;
				for (int i = 0, max = spriteList.Count; i < max; ++i) {
					UISpriteData sprite = spriteList[i];
					if (string.IsNullOrEmpty(mParticleSystem.SpriteAnim_NamePerfix) || sprite.name.StartsWith(mParticleSystem.SpriteAnim_NamePerfix))
						mSpriteNames.Add(sprite.name);
				}
			}
			else {
				mSpriteNames.Add(mSprite.spriteName);
			}
			mSpriteNames.Sort();
		}
		mSpriteAnimIndex = 0;
	}
}
