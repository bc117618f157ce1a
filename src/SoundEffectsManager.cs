using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Manager Responsvel de Gerenciar os Sons
/// </summary>
public class SoundEffectsManager : MonoBehaviour
{
	/// <summary>
	/// Referencia do Manager Atual
	/// </summary>
	public static SoundEffectsManager Shared;
	
	/// <summary>
	/// Cone de msica
	/// </summary>
	public Image[] MusicIcons;
	
	/// <summary>
	///  Icone de audio
	/// </summary>
	public Image[] AudioIcons;
	
	/// <summary>
	/// Vetor de Msicas
	/// </summary>
	public AudioClip[] AudioClips;
	
	/// <summary>
	/// Fonte de Msica
	/// </summary>
	public AudioSource MusicSource;

    /// <summary>
    /// Variavel que indica que pode tocar msica ou no
    /// </summary>
    public bool PlayMusic = true;

    /// <summary>
    /// Variavel que indica que pode tocar efeitos de audio ou no
    /// </summary>
    public bool PlayAudioEffects = true;

    /// <summary>
    /// Fonte de Audio
    /// </summary>
    private AudioSource _audioSource;
	
	/// <summary>
	/// Metodo Awake
	/// </summary>
	void Awake()
	{		
		if(Shared != null)
		{
			Destroy(gameObject);
			return;
		}

		Shared = this;

		// Effects play through the AudioSource on this object; music uses the separate
		// MusicSource.
		_audioSource = transform.GetComponent<AudioSource>();
	}
	
	/// <summary>
	/// Metodo Start
	/// </summary>
	void Start()
	{
		// Icons are refreshed from the flags before the music starts; PlayerDataManager may
		// already have changed those flags.
		CheckAudioStatus();
		CheckMusicStatus();
		
		if(PlayMusic)
		{
			MusicSource.Play();	
		}
	}
	
	/// <summary>
	/// Metodo que toca os sons de remporte do sistema
	/// </summary>
	/// <param name="clipName">
	/// Tipo do Clipe
	/// </param>
	public void PlaySound(AudioClipName clipName)
	{
		if(!PlayAudioEffects || _audioSource == null || AudioClips == null)
            return;

		// The enum value is used as an index, so the order of AudioClips must match AudioClipName.
		_audioSource.clip = AudioClips[(int)clipName];
		// Reassigning the clip cuts off any effect that is still playing, so only one effect
		// sounds at a time.
		_audioSource.Play();
	}

    /// <summary>
    /// Metodo que toca os sons de remporte do sistema
    /// </summary>
    /// <param name="clipIndex">
    /// Indice do Clipe
    /// </param>
    public void PlaySound(int clipIndex)
    {
        if (!PlayAudioEffects || _audioSource == null || AudioClips == null)
            return;

        _audioSource.clip = AudioClips[clipIndex];
        _audioSource.Play();
    }

    /// <summary>
    /// Metodo para desativar ou ativar audio dos sons do sistema
    /// </summary>
    public void SetAudioStatus()
    {
        PlayAudioEffects = !PlayAudioEffects;
		// Each toggle is written into player data so the setting persists.
		PlayerDataManager.Shared.Data.PlayAudios = PlayAudioEffects;
        CheckAudioStatus();
    }

	/// <summary>
	/// Metodo resposvel de alterar o status de audio
	/// </summary>
	public void SetAudioStatus(bool value){
		PlayAudioEffects = value;
		PlayerDataManager.Shared.Data.PlayAudios = PlayAudioEffects;
		CheckAudioStatus();
	}
	
	/// <summary>
	/// Metodo resposnavel por verificar o status de audio
	/// </summary>
	private void CheckAudioStatus()
	{
		if(!PlayAudioEffects)			
		{				
			// Index 0 is the on icon and index 1 the off icon; exactly one of them is shown.
			AudioIcons[0].gameObject.SetActive(false);
			AudioIcons[1].gameObject.SetActive(true);
		}				
		else			
		{				
			AudioIcons[0].gameObject.SetActive(true);
			AudioIcons[1].gameObject.SetActive(false);
		}	
	}
	
    /// <summary>
    /// Metodo responsvel de alterar o status de musica
    /// </summary>
    public void SetMusicStatus()
    {
        PlayMusic = !PlayMusic;
		PlayerDataManager.Shared.Data.PlayMusic = PlayMusic;
		
		if(MusicSource != null)
		{
			if(!PlayMusic)				
				MusicSource.Pause();
			else			
				MusicSource.Play();	
		}
		
		CheckMusicStatus();
    }

	/// <summary>
	/// Metodo resposvel de alterar o status de musica
	/// </summary>
	/// <param name='value'>
	/// Valor a ser setado
	/// </param>
	public void SetMusicStatus(bool value){
		PlayMusic = value;
		PlayerDataManager.Shared.Data.PlayMusic = PlayMusic;
		
		if(MusicSource != null)
		{
			if(!PlayMusic)				
				MusicSource.Pause();
			else			
				MusicSource.Play();	
		}
		
		CheckMusicStatus();
	}
	
	/// <summary>
	/// Metodo resposvel de verificar o status de musica
	/// </summary>
	private void CheckMusicStatus()
	{
		if(!PlayMusic)				
		{				
			MusicIcons[0].gameObject.SetActive(false);
			MusicIcons[1].gameObject.SetActive(true);
		}				
		else			
		{				
			MusicIcons[0].gameObject.SetActive(true);
			MusicIcons[1].gameObject.SetActive(false);
		}			
	}
}
