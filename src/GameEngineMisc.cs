/*
 * Static helpers used by other components: camera-view geometry, a reversible integer scramble,
 * clearing a transform's children, comma-list matching, sprite-to-material UV setup, and time and
 * version formatting. Textures are persisted either as PNG files under
 * Application.persistentDataPath or as Base64 strings. TextureToString can shrink an image in 10%
 * steps until its Base64 text fits a length limit, and StringToTexture and StringToSprite turn
 * such text back into a texture or sprite. The class keeps no state of its own; it reads
 * Camera.main, the parent GameEngineMenu, the clock and GameEngine.buildConfiguration.gameVersion.
 */
using UnityEngine;
using System;
using System.IO;


public class GameEngineMisc : MonoBehaviour {
  /// <summary>
  /// Returns the main orthographic camera's view in world units. Height is twice orthographicSize
  /// and width is that height times aspect. x is the left edge, but y is the top edge (centre plus
  /// half height). Example: size 5, aspect 1.6 and camera at (0,0) give Rect(-8, 5, 16, 10).
  /// </summary>
  public static Rect GetMainCameraWorldRect () {
    float z = Camera.main.orthographicSize * 2.0f;
    float x = z * Camera.main.aspect;
    Vector3 position = Camera.main.transform.position;
    return new Rect(position.x - x * 0.5f, Camera.main.transform.position.y + z * 0.5f, x, z);
  }
  /// <summary>
  /// Scrambles a value into the bitwise complement of three times the value, and ResetControlScheme
  /// undoes it. Example: 5 becomes ~15 = -16; reset gives ~(-16) = 15, and 15 / 3 = 5. The round
  /// trip only holds while 3 * scheme fits in an int, because the multiplication wraps on overflow.
  /// </summary>
  public static int ApplyControlScheme (int scheme) {
    return ~(3 * scheme);
  }
  public static int ResetControlScheme (int scheme) {
    return ~scheme / 3;
  }
  /// <summary>
  /// The float overloads truncate to int first, so any fraction is lost and the round trip returns
  /// a whole number: 5.7 becomes -16, which resets to 5.
  /// </summary>
  public static float ApplyControlScheme (float scheme) {
    return ~(3 * (int)scheme);
  }
  public static float ResetControlScheme (float scheme) {
    return ~(int)scheme / 3;
  }
  /// <summary>
  /// Returns the number of direct children found. Each child is first removed from the parent
  /// menu's initial selectables, then deactivated at once so it disappears this frame, even when
  /// its Destroy is delayed by 0.1 s. Destroy is deferred, so the children stay in the hierarchy
  /// until then unless unlink is set.
  /// </summary>
  public static int DestroyChildGameObjects (Transform transform, bool unlink = false, bool delayedDestroyBugWorkaround = true, bool removeFromInitialMenuSelection = true) {
    int count = 0;
    GameEngineMenu componentInParent = null;
    if (removeFromInitialMenuSelection) {
      componentInParent = transform.GetComponentInParent<GameEngineMenu>();
    }
    foreach (Transform child in transform) {
      count++;
      if (componentInParent != null && removeFromInitialMenuSelection) {
        componentInParent.RemoveInitialSelectable(child.GetComponent<UnityEngine.UI.Selectable>());
      }
      child.gameObject.SetActive(value: false);
      if (delayedDestroyBugWorkaround) {
        Destroy(child.gameObject, 0.1f);
      }
      else {
        Destroy(child.gameObject);
      }
    }
    // DetachChildren empties the hierarchy immediately, so childCount and later child lookups no
    // longer see children that are still waiting to be destroyed.
    if (unlink) {
      transform.DetachChildren();
    }
    return count;
  }
  /// <summary>
  /// Returns true when match equals one entry of a comma list, ignoring case and any spaces in str.
  /// Only the space character is stripped, and only from str. Example: "a, B ,c" matches "b"; a
  /// null or empty str is always false. Consecutive commas produce empty entries, so an empty match
  /// succeeds on "a,,b".
  /// </summary>
  public static bool CommaSeparatedStringMatches (string str, string match) {
    if (string.IsNullOrEmpty(str)) {
      return false;
    }
    str = str.Replace(" ", string.Empty);
    string[] entries = str.Split(',');
    foreach (string entry in entries) {
      if (entry.Equals(match, StringComparison.InvariantCultureIgnoreCase)) {
        return true;
      }
    }
    return false;
  }
  public static void SpriteFromAtlasToMaterial (Sprite sprite, Material material) {
    // Turns the sprite's pixel rect within its atlas into a normalised UV offset and scale.
    // Example: a 512-pixel-wide atlas with the rect at x 128 and width 64 gives offset x 0.25 and
    // scale x 0.125.
    float x = 1f / sprite.texture.width * sprite.textureRect.x;
    float y = 1f / sprite.texture.height * sprite.textureRect.y;
    Vector2 offset = new Vector2(x, y);
    Vector2 scale = new Vector2(1f / sprite.texture.width * sprite.textureRect.width, 1f / sprite.texture.height * sprite.textureRect.height);
    material.mainTexture = sprite.texture;
    material.mainTextureOffset = offset;
    material.mainTextureScale = scale;
  }
  /// <summary>
  /// Rounds up to whole minutes, but only whole seconds count towards the remainder. So 61 gives "2
  /// min", 60.5 gives "1 min" and 0 gives "0 min".
  /// </summary>
  public static string GetMins (double seconds) {
    int minutes = (int)(seconds / 60.0);
    if ((int)seconds % 60 > 0) {
      minutes++;
    }
    return minutes + " min";
  }
  /// <summary>
  /// Any encoding or IO exception is dropped silently, so the caller gets no sign that the file was
  /// not written.
  /// </summary>
  public static void SaveTextureToFile (Texture2D texture, string fileName) {
    try {
      File.WriteAllBytes(Application.persistentDataPath + "/" + fileName, texture.EncodeToPNG());
    }
    catch (Exception) {
    }
  }
  /// <summary>
  /// LoadImage replaces the 1×1 placeholder size with the image's own size. Returns null when the
  /// file cannot be read.
  /// </summary>
  public static Texture2D LoadTextureFromFile (string filename) {
    try {
      byte[] data = File.ReadAllBytes(Application.persistentDataPath + "/" + filename);
      Texture2D texture2D = new Texture2D(1, 1);
      texture2D.LoadImage(data);
      return texture2D;
    }
    catch (Exception) {
    }
    return null;
  }
  public static void RemoveTexture (string filename) {
    try {
      File.Delete(Application.persistentDataPath + "/" + filename);
    }
    catch (Exception) {
    }
  }
  /// <summary>
  /// Encodes the texture as PNG or JPEG and returns it as Base64. Returns null for null input, for
  /// any exception, or when the text never fits. A maxLength of 0 or less disables the limit.
  /// Otherwise each retry rescales to (10 - step)/10 of the original size; for example, 1000×800 at
  /// step 3 becomes 700×560. The limit is checked against the Base64 text, which is about 4/3 the
  /// size of the encoded bytes.
  /// </summary>
  public static string TextureToString (Texture2D texture, TextureFormat format, bool jpeg = false, int maxLength = 0) {
    if (texture == null) {
      return null;
    }
    try {
      int steps = 10;
      int originalWidth = texture.width;
      int originalHeight = texture.height;
      Texture2D texture2D = texture;
      int step = 0;
      // Converting the format needs a new texture filled through GetPixels, so the source must be
      // readable. This copy is destroyed before returning.
      if (format != texture.format) {
        texture2D = new Texture2D(texture.width, texture.height, format, false);
        texture2D.SetPixels(texture.GetPixels());
      }
      string result;
      while (true) {
        if (step != 0) {
          int width = (int)(originalWidth * ((float)(steps - step) / steps));
          int height = (int)(originalHeight * ((float)(steps - step) / steps));
          GameEngineTextureScale.Bilinear(texture2D, width, height);
        }
        byte[] bytes = jpeg ? (texture2D.EncodeToJPG()) : (texture2D.EncodeToPNG());
        result = Convert.ToBase64String(bytes);
        if (maxLength <= 0 || result.Length <= maxLength) {
          break;
        }
        Debug.Log("TextureToString: image to big ( " + result.Length + "), allowed is " + maxLength + ", scale down...");
        step++;
        if (step == 1 && texture2D == texture) {
          // On the first shrink a copy is made so the scaling never alters the caller's texture
          // (a format conversion already made one).
          texture2D = UnityEngine.Object.Instantiate(texture2D);
        }
        // This is reached only after the 10% attempt failed. Here texture2D is always a copy, made
        // either by the format conversion or on the first shrink, so destroying it leaves the
        // caller's texture alone.
        if (step == steps) {
          UnityEngine.Object.Destroy(texture2D);
          return null;
        }
      }
      if (step != 0) {
        Debug.Log("TextureToString: image was too big, scaled down by " + (float)(steps - step) / steps + ", final size: " + result.Length);
      }
      // Frees the conversion or shrink copy; the caller's own texture is never destroyed.
      if (texture2D != texture) {
        UnityEngine.Object.Destroy(texture2D);
      }
      return result;
    }
    catch (Exception ex) {
      Debug.LogError("GameEngineMisc: TextureToString failed with " + ex.ToString());
      return null;
    }
  }
  /// <summary>
  /// Uses the texture's own format, so no conversion copy is made; output is PNG with no length
  /// limit.
  /// </summary>
  public static string TextureToString (Texture2D texture) {
    if (texture == null) {
      return null;
    }
    return TextureToString(texture, texture.format);
  }
  /// <summary>
  /// LoadImage replaces the 128×128 starting size. markNonReadable frees the CPU copy of the
  /// pixels, so the result cannot be read back with GetPixels. Invalid Base64 gives null.
  /// </summary>
  public static Texture2D StringToTexture (string texture) {
    if (string.IsNullOrEmpty(texture)) {
      return null;
    }
    try {
      Texture2D texture2D = new Texture2D(128, 128);
      texture2D.LoadImage(Convert.FromBase64String(texture), markNonReadable: true);
      return texture2D;
    }
    catch {
      return null;
    }
  }
  public static Sprite StringToSprite (string texture) {
    Texture2D texture2D = StringToTexture(texture);
    if (texture2D == null) {
      return null;
    }
    // The sprite covers the whole texture, with the pivot at default(Vector2), which is the
    // bottom-left corner.
    Sprite result = Sprite.Create(texture2D, new Rect(0f, 0f, texture2D.width, texture2D.height), default(Vector2));
    return result;
  }
  /// <summary>
  /// Builds lists in the form CommaSeparatedStringMatches reads. A null or empty list yields just
  /// item, so there is no leading comma.
  /// </summary>
  public static string AddStringList (string list, string item) {
    if (string.IsNullOrEmpty(list)) {
      return item;
    }
    return list + "," + item;
  }
  /// <summary>
  /// Expects "x,y". Fewer than two parts throws, and numbers are parsed under Convert.ToSingle's
  /// current-culture rules.
  /// </summary>
  public static Vector2 Vector2FromString (string str) {
    string[] parts = str.Split(',');
    float x = Convert.ToSingle(parts[0]);
    float y = Convert.ToSingle(parts[1]);
    return new Vector2(x, y);
  }
  /// <summary>
  /// Returns the seconds until utcTime, or -1 when it is null or already past; both -1 and exactly
  /// 0 give "00:00:00". From two days up the text is "Dd, HH:MM:SS", so 2 d 3 h 4 m 5 s gives "2d,
  /// 03:04:05". Below two days, days fold into hours, so 1 d 5 h gives "29:00:00". Fractions of a
  /// second are dropped.
  /// </summary>
  public static double GetTimeUntilString (DateTime? utcTime, out string timeRemaining) {
    double seconds = -1.0;
    if (utcTime.HasValue) {
      DateTime now = DateTime.UtcNow;
      if (utcTime.Value.CompareTo(now) >= 0) {
        seconds = (utcTime.Value - now).TotalSeconds;
      }
    }
    if (seconds == -1.0) {
      timeRemaining = "00:00:00";
    }
    else if (seconds == 0.0) {
      timeRemaining = "00:00:00";
    }
    else {
      TimeSpan timeSpan = TimeSpan.FromSeconds(seconds);
      if (timeSpan.Days >= 2) {
        timeRemaining = timeSpan.Days + "d, " + timeSpan.Hours.ToString("00") + ":" + timeSpan.Minutes.ToString("00") + ":" + timeSpan.Seconds.ToString("00");
      }
      else {
        timeRemaining = (timeSpan.Hours + timeSpan.Days * 24).ToString("00") + ":" + timeSpan.Minutes.ToString("00") + ":" + timeSpan.Seconds.ToString("00");
      }
    }
    return seconds;
  }
  /// <summary>
  /// Compares the build's gameVersion with the argument using System.Version. A missing component
  /// counts lower than zero, so "1.2" is lower than "1.2.0". Malformed strings throw.
  /// </summary>
  public static bool IsVersionGreaterOrEqual (string version) {
    Version buildVersion = new Version(GameEngine.buildConfiguration.gameVersion);
    Version otherVersion = new Version(version);
    if (buildVersion.CompareTo(otherVersion) >= 0) {
      return true;
    }
    return false;
  }
  /// <summary>
  /// Same comparison in the other direction; equal versions pass both checks.
  /// </summary>
  public static bool IsVersionLowerOrEqual (string version) {
    Version buildVersion = new Version(GameEngine.buildConfiguration.gameVersion);
    Version otherVersion = new Version(version);
    if (buildVersion.CompareTo(otherVersion) <= 0) {
      return true;
    }
    return false;
  }
}
