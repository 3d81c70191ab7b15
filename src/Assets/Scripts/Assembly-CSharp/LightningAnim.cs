/*
 * Draws a jagged lightning trail with PositionCount line points that follows Follow from under
 * "FXWorld". Each move of more than MinDistance adds a randomly offset point. That first reveals
 * hidden points and then shifts the whole line along. When the object stops moving, one point
 * retracts every MaxTime seconds until the object deactivates itself.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class LightningAnim : MonoBehaviour {
	
	public Transform Follow;
	public int PositionCount;
	public float Magnitude = 1;
	public float MinDistance = 1;
	public float MaxTime = 1;
	
	private float m_maxTimer;
	private LineRenderer m_lineRenderer;
	private Vector3[] m_positions;
	
	public bool AnimEveryFrame;
	private Vector3 m_lastFramePosition;
	
	private Vector3 m_lastPosition;
	private int m_currentPosID;
	
	private void Awake(){
		if(Follow == null){
			Follow = transform.parent;
		}
		
		m_lineRenderer = GetComponent<LineRenderer>();
		// m_positions mirrors the renderer's points so OffsetAll can read them back, and its
		// length is fixed here from PositionCount.
		m_positions = new Vector3[PositionCount];
		
		m_lineRenderer.transform.parent = GameObject.Find("FXWorld").transform;
	}
	
	private void Update(){
		
		if(m_lineRenderer.enabled){
			
			// This is the position from before this frame's snap to Follow, so the distance check
			// and new points use last frame's location.
			Vector3 position = transform.position;			
			
			float dist = Vector3.Distance(position, m_lastPosition);
			
			if(position != Follow.transform.position){
				transform.position = Follow.transform.position;
			}
			
			// Indices below m_currentPosID are hidden by collapsing them onto the current
			// position.
			if(m_currentPosID > 0){
				for(int i = m_currentPosID - 1; i >= 0; i--){
					SetPosition(i, position);
				}
			}
			
			if(dist > MinDistance){
				SetPosition(m_currentPosID, position + Random.insideUnitSphere * Magnitude);

				m_maxTimer = MaxTime;
				
				if(m_currentPosID > 0){
					m_currentPosID--;
				}else{
					OffsetAll();					
				}
				
				m_lastPosition = position;
			}
			
			// Only counts down while the object has not moved since the last frame.
			if(m_lineRenderer.enabled && Vector3.SqrMagnitude(m_lastFramePosition - position) == 0){
				
				if(m_maxTimer <= 0){
					m_maxTimer = MaxTime;
					
					m_currentPosID++;
					OffsetAll();
					
					// Once retracted to the last index the line is fully collapsed, so it is
					// hidden and the index clamped for the next Reset.
					if(m_currentPosID >= PositionCount - 1){
						m_lineRenderer.enabled = false;
						gameObject.SetActive(false);
						m_currentPosID = PositionCount - 1;
					}
				}else{			
					m_maxTimer -= Time.deltaTime;
				}
			}
			
			m_lastFramePosition = position;
		}
	}
	
	public void Reset(){
		
		Vector3 position = transform.position;
		for (int i = 0; i < m_positions.Length; i++) {
			SetPosition(i, position);
		}
		
		// Starts fully retracted, so the moves that follow reveal one more point each until
		// m_currentPosID reaches 0.
		m_currentPosID = PositionCount - 1;
		
		m_maxTimer = MaxTime < 0.5f ? 0.5f : MaxTime;
		
		if(!m_lineRenderer.enabled){
			m_lineRenderer.enabled = true;
		}
	}
	
	/// <summary>
	/// Moves each point one index up and drops the last one. For example, with 4 points [a,b,c,d]
	/// becomes [p,a,b,c], where p is the current position.
	/// </summary>
	private void OffsetAll(){
		for (int i = PositionCount - 1; i >= 1; i--) {
			SetPosition(i, m_positions[i - 1]);
		}
		
		SetPosition(0, transform.position);
	}
	
	private void OnDisable(){
	}
	
	private void OnEnable(){
		Reset();
	}
	
	private void SetPosition(int _id, Vector3 _pos){
		m_positions[_id] = _pos;
		m_lineRenderer.SetPosition(_id, _pos);
	}
}
