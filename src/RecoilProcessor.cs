/*
 * Computes an aim recoil offset as the sum of two parts. Each Feed call for a shot adds a random
 * kick to a macro offset that decays back to zero, and may start a timed micro kick. Each
 * FixedUpdate then decays the macro part, shapes the micro part over its time and stores the sum
 * in Offset.
 */
using UnityEngine;

public class RecoilProcessor {
	
	public const float MICRO_BACK_PHASE = 1f/3f;
	
	public Vector2 Offset = Vector2.zero;
	public Vector2 MacroOffset = Vector2.zero;
	public Vector2 MicroOffset = Vector2.zero;
	
	public Vector2 MicroAmp = Vector2.zero;
	public float MicroRecoilStart = 0;
	public float MicroRecoilLength = 0;
	private float m_MacroBackSpeed;
	

	
	public void Feed(WeaponInfoContainer info){
		MacroOffset += info.RecoilBase + new Vector2(Random.value*info.RecoilRandom.x, Random.value*info.RecoilRandom.y) ;
		MicroAmp = info.MicroRecoil;
		m_MacroBackSpeed = info.RecoilBackSpeed;
		
		
		
		// A micro time below 0.01 turns the micro kick off.
		if (info.MicroRecoilTime < 0.01f){
			MicroOffset = Vector2.zero;
			MicroRecoilStart = 0;
		}else{
			MicroRecoilStart = Time.time;
			MicroRecoilLength = info.MicroRecoilTime;
		}
	}
	
	
	
	public void FixedUpdate(){
		if (MacroOffset.sqrMagnitude>0.01f){
			bool s = MacroOffset.x>0;
			bool s2 = MacroOffset.y>0;
			
			
			// A return speed below 0.01 is replaced by 10.
			if (m_MacroBackSpeed< 0.01f)
				m_MacroBackSpeed = 10;
			
			float dt = Time.deltaTime * m_MacroBackSpeed;
			
			if (dt>1)
				dt =1;
			
			// Each step removes the fraction dt·speed of the offset, capped at all of it, but at
			// least 0.1·speed in length. With speed 10 and a 0.02 s step, 20% is removed.
			Vector2 decreased = MacroOffset*dt;
			
			
			float decreasedmagn = decreased.magnitude;
			if (decreasedmagn  < 0.1f * m_MacroBackSpeed ){
				decreased = decreased/decreasedmagn * 0.1f * m_MacroBackSpeed;
			}
			
			MacroOffset -= decreased;
			
			// If either axis changes sign, the offset has gone past zero and is cleared.
			if (   (s^(MacroOffset.x>0))   ||   (s2^(MacroOffset.y>0))   ){
				MacroOffset = Vector2.zero;
			}
			
		} else
			MacroOffset = Vector2.zero;
		
		
		if (MicroRecoilStart > 0){
			float lerp = (Time.time - MicroRecoilStart) / MicroRecoilLength;
			
			// In the first third of the micro time the kick rises with smoothstep, and in the rest
			// it falls back the same way. After the full time it is cleared.
			if (lerp < MICRO_BACK_PHASE){
				lerp /= MICRO_BACK_PHASE;
				lerp = lerp*lerp*(3-2*lerp);
				MicroOffset = lerp*MicroAmp;
			} else {
				if (lerp >  1){
					MicroRecoilStart = 0;
					MicroOffset = Vector2.zero;
				}else{
					lerp = (lerp - MICRO_BACK_PHASE) / (1-MICRO_BACK_PHASE);
					lerp = 1-lerp;
					lerp =lerp*lerp*(3-2*lerp);
					MicroOffset = lerp*MicroAmp;
				}
			}
		
		}else{
			MicroOffset = Vector2.zero;
		}
		Offset = MacroOffset+MicroOffset;

		
	}
}
