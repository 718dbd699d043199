using UnityEngine;

// AnimatedTextureUV - to achieve texture animation by using tiled texture atlas
// The class will play animation set in Init method. It can be also 
// 	extended to handle animation changes during play.
//
//  MUST BE ATTACHED TO A GAMEOBJECT WITH MATERIAL CONTAINING PROPER TEXTURE
//  HOWTO:   
//        rowCount x colCount should be power of 2 eg. 8x8, 4x4, 2x2, 16x8, etc...

public class AnimatedTextureUV : MonoBehaviour {
    public int colCount = 4;
    public int rowCount = 4;
    public int rowNumber = 0;
    public int colNumber = 0;
    public int totalCells = 4;
    public int fps = 10;
    public float startTimeOffset = 0;
    Vector2 offset;
    float timeStart;
	
	/// <summary>
	/// Back-dates the start so the first frame shown is startIndex. For example, startIndex 3 at 10
	/// fps starts 0.3 s earlier. A positive startTimeOffset delays playback.
	/// </summary>
	public void Init(int colCount, int rowCount, int totalCells, int fps, int startIndex, float startTimeOffset) {
        this.timeStart = Time.time - (float)startIndex / (float)fps + startTimeOffset;
        this.rowCount = rowCount;
        this.colCount = colCount;
        this.rowNumber = 0;
        this.colNumber = 0;
        this.totalCells = totalCells;
        this.fps = fps;
    }
	
	// Use this for initialization
    void Start() {
        // Start always begins at cell 0 and resets rowNumber and colNumber.
        Init(colCount, rowCount, totalCells, fps, 0, startTimeOffset);
    }
	
	// Update is called once per frame
	void Update () {
		// A positive startTimeOffset makes elapsed time negative at first. The double modulo wraps
		// it, so index -1 of 16 cells becomes 15.
		SetSpriteAnimation(colCount, rowCount, rowNumber, colNumber, totalCells, fps);
	}
	
	
	
	// SetSpriteAnimation
    void SetSpriteAnimation(int colCount, 
                                        int rowCount, 
                                        int rowNumber, 
                                        int colNumber, 
                                        int totalCells, 
                                        int fps) {
		// Calculate UV coords
		int index = (int)((Time.time - timeStart) * fps);
		// Repeat when exhausting all cells
        index = (index % totalCells + totalCells) % totalCells;
		
		// Size of every cell
        float cellSizeU = 1.0f / colCount;
        float cellSizeV = 1.0f / rowCount;
        Vector2 size = new Vector2(cellSizeU, cellSizeV);
		
		// split into horizontal and vertical index
        int xFrameIndex = index % colCount;
        // With colCount 4, index 6 gives column 2, row 1. rowNumber and colNumber shift the whole
        // strip within the atlas.
        int yFrameIndex = index / colCount;
		
		// build offset (UV coord system is different...)
        float u = (xFrameIndex + colNumber) * size.x;
        // The UV origin is bottom-left, so row 0 is at the top. With rowCount 4 and row 1, v = 1 -
        // 0.25 - 0.25 = 0.5.
        float v = 1.0f - size.y - (yFrameIndex + rowNumber) * size.y;
        Vector2 offset = new Vector2(u, v);
 
        // Reading renderer.material gives this renderer its own material instance.
        renderer.material.SetTextureOffset("_MainTex", offset);
        renderer.material.SetTextureScale("_MainTex", size);
    }
}
