/*
 * Packs textures into three atlas textures (player images, club logos and a test set) on a square
 * grid of fixed-size cells. Each Add method pastes an image at the cursor cell, records that cell
 * and the image size under the ID's string form, and advances the cursor along the row and then to
 * the next row, returning to cell (0,0) when the grid is full. Each Get method cuts a sprite from
 * the recorded rectangle and caches it per ID. The isCached methods report whether an ID has been
 * added.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerCardImageController : MonoBehaviour {

    // ADDING IMAGES
    public Texture2D playerImageAtlas;
    public Texture2D workingImage;
    /// <summary>
    /// The player atlas side is 104 × 256 = 26624 pixels.
    /// </summary>
    public int numberOfPlayersMax = 104; // 104 x 104 = 10816
    public int maxPixelSize = 256;
    /// <summary>
    /// Cursor in cell units, with x as the column and y as the row; multiplying by the cell size
    /// gives the pixel offset.
    /// </summary>
    private Vector2 nextPlayerCoordsAvailable = new Vector2(0, 0);
    /// <summary>
    /// Keyed by the ID's decimal string, and filled together with playerImageSize so that both
    /// lookups in GetImageFromPlayerAtlas succeed.
    /// </summary>
    private IDictionary<string, Vector2> playerImageCoords = new Dictionary<string, Vector2>();
    private IDictionary<string, Vector2> playerImageSize = new Dictionary<string, Vector2>();

    /// <summary>
    /// Once created, the sprite for an ID is returned from here instead of being rebuilt.
    /// </summary>
    private IDictionary<string, Sprite> playerSprites = new Dictionary<string, Sprite>();
    
    // ADDING Club Logos
    public Texture2D clubLogoAtlas;
    public Texture2D workingClubImage;
    public int numberOfLogosMax = 8; 
    public int maxLogoPixelSize = 256;
    private Vector2 nextClubCoordsAvailable = new Vector2(0, 0);
    private IDictionary<string, Vector2> clubLogoCoords = new Dictionary<string, Vector2>();
    private IDictionary<string, Vector2> clubLogoSize = new Dictionary<string, Vector2>();

    private IDictionary<string, Sprite> clubSprites = new Dictionary<string, Sprite>();

    //Test DP Code
    public Texture2D TestDPAtlas;
    public Texture2D workingTestDPImage;
    public int numberOfTestDPImg = 1;
    public int maxTestDPPixelSize = 256;
    private Vector2 nextTestDPCoordsAvailable = new Vector2(0, 0);
    private IDictionary<string, Vector2> TestDPLogoCoords = new Dictionary<string, Vector2>();
    private IDictionary<string, Vector2> TestDPLogoSize = new Dictionary<string, Vector2>();

    private IDictionary<string, Sprite> TestDPSprites = new Dictionary<string, Sprite>();

    /// <summary>
    /// Fills each atlas white with one SetPixel call per pixel, which for the player atlas is 26624
    /// × 26624 = 708,837,376 calls.
    /// </summary>
    void Start () {

        this.playerImageAtlas = new Texture2D(this.numberOfPlayersMax * this.maxPixelSize, this.numberOfPlayersMax * this.maxPixelSize);
        for (int x = 0; x < this.numberOfPlayersMax * this.maxPixelSize; x++) {
            for (int y = 0; y < this.numberOfPlayersMax * this.maxPixelSize; y++) {
                this.playerImageAtlas.SetPixel(x, y, Color.white);
            }
        }

        // With the defaults, the logo atlas is 8 × 256 = 2048 pixels square.
        this.clubLogoAtlas = new Texture2D(this.numberOfLogosMax * this.maxLogoPixelSize, this.numberOfLogosMax * this.maxLogoPixelSize);
        for (int x = 0; x < this.numberOfLogosMax * this.maxLogoPixelSize; x++) {
            for (int y = 0; y < this.numberOfLogosMax * this.maxLogoPixelSize; y++) {
                this.clubLogoAtlas.SetPixel(x, y, Color.white);
            }
        }

        this.TestDPAtlas = new Texture2D(this.numberOfTestDPImg * this.maxTestDPPixelSize, this.numberOfTestDPImg * this.maxTestDPPixelSize);
        for (int x = 0; x < this.numberOfTestDPImg * this.maxPixelSize; x++) {
            for (int y = 0; y < this.numberOfTestDPImg * this.maxPixelSize; y++) {
                this.TestDPAtlas.SetPixel(x, y, Color.white);
            }
        }
    }

    /// <summary>
    /// Copies the image to the cursor cell, so with the cursor at (3,2) and 256-pixel cells it
    /// lands at pixel (768,512). The atlas is created here if Start has not run yet.
    /// </summary>
    public void AddImageToPlayerAtlas (Texture2D imageToAdd, int playerID) {

        this.workingImage = imageToAdd;
        Color[] pixels = this.workingImage.GetPixels();
        int playerX = Mathf.FloorToInt(this.nextPlayerCoordsAvailable.x);
        int playerY = Mathf.FloorToInt(this.nextPlayerCoordsAvailable.y);

        if (this.playerImageAtlas == null) {
            this.playerImageAtlas = new Texture2D(this.numberOfPlayersMax * this.maxPixelSize, this.numberOfPlayersMax * this.maxPixelSize);
            for (int x = 0; x < this.numberOfPlayersMax * this.maxPixelSize; x++) {
                for (int y = 0; y < this.numberOfPlayersMax * this.maxPixelSize; y++) {
                    this.playerImageAtlas.SetPixel(x, y, Color.white);
                }
            }
        }

        Graphics.CopyTexture(this.workingImage, 0, 0, 0, 0, this.workingImage.width, this.workingImage.height, this.playerImageAtlas, 0, 0, playerX * this.maxPixelSize, playerY * this.maxPixelSize);
        this.playerImageAtlas.Apply();

        // The recorded cell is the cursor before it advances; adding an ID again points it at the
        // new cell.
        this.playerImageCoords[playerID.ToString()] = this.nextPlayerCoordsAvailable;
        this.playerImageSize[playerID.ToString()] = new Vector2(this.workingImage.width, this.workingImage.height);

        // With 104 cells, a row ends when playerX is 103. On row 103 the row resets to 0, so the
        // next image goes to cell (0,0) and overwrites it while earlier IDs still point there.
        if (playerX > this.numberOfPlayersMax - 2) {
            this.nextPlayerCoordsAvailable.y += 1;
            this.nextPlayerCoordsAvailable.x = 0;
            if (playerY > this.numberOfPlayersMax - 2) {
                Debug.Log("!!!  PLAYER IMAGE ATLAS IS FULL  !!!");
                this.nextPlayerCoordsAvailable.y = 0;
            }
        }
        else {
            nextPlayerCoordsAvailable.x += 1;
        }

    }

    /// <summary>
    /// The dictionary indexers throw KeyNotFoundException for an ID that was never added, so
    /// callers check isPlayerCached first. The rect starts at the cell times 256 and uses the
    /// stored image size: cell (2,1) with a 200×180 image gives (512,256,200,180), with the pivot
    /// centred.
    /// </summary>
    public Sprite GetImageFromPlayerAtlas (int playerID) {
        Vector2 coords = this.playerImageCoords[playerID.ToString()];
        Vector2 size = this.playerImageSize[playerID.ToString()];
        Sprite atlasSprite;
        if (this.playerSprites.ContainsKey(playerID.ToString())) {
            atlasSprite = this.playerSprites[playerID.ToString()];
        }
        else {
            atlasSprite = Sprite.Create(this.playerImageAtlas, new Rect(coords * this.maxPixelSize, size), new Vector2(0.5f, 0.5f));
            this.playerSprites[playerID.ToString()] = atlasSprite;
        }
        atlasSprite.name = playerID.ToString();
        return atlasSprite;
    }

    /// <summary>
    /// Returns true once the ID has been added, even if its cell has since been reused by another
    /// image.
    /// </summary>
    public bool isPlayerCached(int playerID){
        if (this.playerImageCoords.ContainsKey(playerID.ToString()))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Copies through GetPixels and SetPixels and uploads with Apply, so the incoming texture must
    /// be readable. The atlas is not created lazily here, so Start must have run.
    /// </summary>
    public void AddImageToLogoAtlas (Texture2D imageToAdd, int logoID) {
        this.workingClubImage = imageToAdd;
        Color[] pixels = this.workingClubImage.GetPixels();
        int clubX = Mathf.FloorToInt(this.nextClubCoordsAvailable.x);
        int clubY = Mathf.FloorToInt(this.nextClubCoordsAvailable.y);

        this.clubLogoAtlas.SetPixels(clubX * this.maxLogoPixelSize, clubY * this.maxLogoPixelSize, this.workingClubImage.width, this.workingClubImage.height, pixels);
        this.clubLogoAtlas.Apply();

        this.clubLogoCoords[logoID.ToString()] = this.nextClubCoordsAvailable;
        this.clubLogoSize[logoID.ToString()] = new Vector2(this.workingClubImage.width, this.workingClubImage.height);

        // When the last cell is used, the next logo goes back to row 0 and overwrites it.
        if (clubX > this.numberOfLogosMax - 2) {
            this.nextClubCoordsAvailable.y += 1;
            this.nextClubCoordsAvailable.x = 0;
            if (clubY > this.numberOfLogosMax -2) {
                Debug.Log("!!!  CLUB LOGO ATLAS IS FULL  !!!");
                this.nextClubCoordsAvailable.y = 0;
            }
        }
        else {
            nextClubCoordsAvailable.x += 1;
        }
    }

    /// <summary>
    /// Uses the same lookup and sprite cache as the player version, with cells of maxLogoPixelSize.
    /// </summary>
    public Sprite GetImageFromLogoAtlas (int logoID) {
        Vector2 coords = this.clubLogoCoords[logoID.ToString()];
        Vector2 size = this.clubLogoSize[logoID.ToString()];
        Sprite atlasSprite;
        if (this.clubSprites.ContainsKey(logoID.ToString())) {
            atlasSprite = this.clubSprites[logoID.ToString()];
        }
        else {
            atlasSprite = Sprite.Create(this.clubLogoAtlas, new Rect(coords * this.maxLogoPixelSize, size), new Vector2(0.5f, 0.5f));
            this.clubSprites[logoID.ToString()] = atlasSprite;
        }
        atlasSprite.name = logoID.ToString();
        return atlasSprite;
    }

    public bool isClubCached(int clubID)
    {
        if (this.clubLogoCoords.ContainsKey(clubID.ToString()))
        {
            return true;
        }
        else
        {
            return false;
        }
    }



    /// <summary>
    /// Uses workingClubImage as scratch. With the default of 1 cell, clubX &gt; -1 always holds, so
    /// the cursor moves to row 1 and at once back to row 0; every image therefore goes to cell
    /// (0,0) and replaces the previous one.
    /// </summary>
    public void AddImageToTestDPAtlas(Texture2D imageToAdd, int logoID)
    {
        this.workingClubImage = imageToAdd;
        Color[] pixels = this.workingClubImage.GetPixels();
        int clubX = Mathf.FloorToInt(this.nextTestDPCoordsAvailable.x);
        int clubY = Mathf.FloorToInt(this.nextTestDPCoordsAvailable.y);

        this.TestDPAtlas.SetPixels(clubX * this.maxTestDPPixelSize, clubY * this.maxTestDPPixelSize, this.workingClubImage.width, this.workingClubImage.height, pixels);
        this.TestDPAtlas.Apply();

        this.TestDPLogoCoords[logoID.ToString()] = this.nextTestDPCoordsAvailable;
        this.TestDPLogoSize[logoID.ToString()] = new Vector2(this.workingClubImage.width, this.workingClubImage.height);

        if (clubX > this.numberOfTestDPImg - 2)
        {
            this.nextTestDPCoordsAvailable.y += 1;
            this.nextTestDPCoordsAvailable.x = 0;
            if (clubY > this.numberOfTestDPImg - 2)
            {
                Debug.Log("!!!  TEST DP ATLAS IS FULL  !!!");
                this.nextTestDPCoordsAvailable.y = 0;
            }
        }
        else
        {
            nextTestDPCoordsAvailable.x += 1;
        }
    }

    /// <summary>
    /// Throws KeyNotFoundException for an ID that was never added to the test atlas.
    /// </summary>
    public Sprite GetImageFromTestDPAtlas(int logoID)
    {
        Vector2 coords = this.TestDPLogoCoords[logoID.ToString()];
        Vector2 size = this.TestDPLogoSize[logoID.ToString()];
        Sprite atlasSprite;
        if (this.TestDPSprites.ContainsKey(logoID.ToString()))
        {
            atlasSprite = this.TestDPSprites[logoID.ToString()];
        }
        else
        {
            atlasSprite = Sprite.Create(this.TestDPAtlas, new Rect(coords * this.maxTestDPPixelSize, size), new Vector2(0.5f, 0.5f));
            this.TestDPSprites[logoID.ToString()] = atlasSprite;
        }
        atlasSprite.name = logoID.ToString();
        return atlasSprite;
    }
}
