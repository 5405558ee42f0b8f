using System;
using System.Collections.Generic;
using UnityEngine;

public class TextureManager : MonoBehaviour {

	public List<TextureDefinition> textureAtlases;
	private bool useHighRes;
	private Dictionary<Texture, TextureDefinition> textureDefLookup;

	private void Awake() {
		// Only high-density displays (scale factor 2 or more) swap to HD sprites; otherwise the
		// lookup stays null.
		useHighRes = Main.scaleFactor >= 2 ? true : false;
		if(useHighRes) {
			AssignHDTextures();
		}
	}

	/// <summary>
	/// Assigns all the HD textures found in the scene. By using the lookup many to one dictionary
	/// this loads all the sprites first, then it registeres all the sprites in the scene, theoretically the fastest 
	/// way possible but not a guarantee 
	/// </summary>
	void AssignHDTextures () {

		textureDefLookup = new Dictionary<Texture, TextureDefinition>(textureAtlases.Count);

		for(int i = 0; i < textureAtlases.Count; i++) {
			// Keyed by the SD texture; two definitions sharing one SD texture throw on Add.
			textureDefLookup.Add(textureAtlases[i].sdTexture, textureAtlases[i]);
		}

		SpriteRenderer[] sprites = GameObject.FindObjectsOfType<SpriteRenderer>();
		ResolveAllSprites(sprites);
	}

	/// <summary>
	/// Resovles the children sprites for the a single parent
	/// </summary>
	public void ResovleChildrenSprites(GameObject parent) {
		if(!useHighRes) {
			return;
		}
		SpriteRenderer[] sprites = parent.GetComponentsInChildren<SpriteRenderer>();
		ResolveAllSprites(sprites);
	}

	/// <summary>
	/// Only callable after AssignHDTextures has built the lookup, that is, when high res is on.
	/// </summary>
	private void ResolveAllSprites(SpriteRenderer[] sprites) {
		TextureDefinition textureDef = null;	
		for(int i = 0; i < sprites.Length; i++) {
			if(sprites[i].sprite == null) {
				continue;
			}
			// seems we can only access per sprite 
			if(!textureDefLookup.ContainsKey(sprites[i].sprite.texture)) {
				continue;
			}
			
			textureDef = textureDefLookup[sprites[i].sprite.texture];
			// Each HD sheet is loaded from Resources once, on the first sprite that needs it, and
			// reused afterwards.
			if(!textureDef.HasLoaded) {
				textureDef.hdSprites = Resources.LoadAll<Sprite>("Textures/"+textureDef.hdTexture.name);
				textureDef.HasLoaded = true;
			}
			// A sprite whose name is missing from the HD sheet becomes null and so disappears.
			sprites[i].sprite = textureDef.GetSpriteByName(sprites[i].sprite.name);
		}
	}
	
	/// <summary>
	/// Resolves the sprite resolution of a sprite. If highres it will return the HD version of a
	/// sprite otherwise just the sprite itself
	/// </summary>
	/// <param name="sprite">Sprite.</param>
	public Sprite ResolveSpriteResolution(Sprite sprite) {
		if(!useHighRes) {
			return sprite;
		}
		// Sprites from textures not listed in textureAtlases are returned unchanged.
		if(!textureDefLookup.ContainsKey(sprite.texture)) {
			return sprite;
		}
		TextureDefinition textureDef = textureDefLookup[sprite.texture];
		if(!textureDef.HasLoaded) {
			textureDef.hdSprites = Resources.LoadAll<Sprite>("Textures/"+textureDef.hdTexture.name);
			textureDef.HasLoaded = true;
		}
		return textureDef.GetSpriteByName(sprite.name);
	}
}

[Serializable]
public class TextureDefinition {
	public Texture sdTexture;
	public Texture hdTexture;
	public Sprite[] hdSprites;
	private bool hasLoaded;
	
	public bool HasLoaded {
		get {return hasLoaded;}
		set {hasLoaded = value;}
	}

	private Dictionary<string, Sprite> spriteLookup;

	/// <summary>
	/// Creates a dictionary lookup of all sprites for faster access
	/// </summary>
	public void IndexNames() {
		if(hdSprites == null) {
			throw new Exception("Please load sprites from resouces before trying to access them - for sheet "+hdTexture.name);
		}

		spriteLookup = new Dictionary<string, Sprite>(hdSprites.Length);
		for(int i = 0; i < hdSprites.Length; i++) {
			// Duplicate sprite names within a sheet throw on Add.
			spriteLookup.Add(hdSprites[i].name, hdSprites[i]);
		}
	}
	
	/// <summary>
	/// Gets the sprite by name
	/// </summary>
	/// <returns>The sprite by name.</returns>
	public Sprite GetSpriteByName(string name) {
		// Index built lazily on first lookup, which needs hdSprites loaded first.
		if(spriteLookup == null) {
			IndexNames();
		}
		if(!spriteLookup.ContainsKey(name)) {
			return null;
		}
		return spriteLookup[name];
	}
}
