/*
 * Runs one enemy on the board. Start copies health from data, builds the visuals, registers the
 * enemy with its cell and plays a DOTween appearance sequence. MoveToCell relocates the enemy
 * instantly. SmoothMoveToCell is a coroutine that checks the target cell's capacity, turns the
 * figure, tweens the position and then re-registers with the new cell, with IsMoving marking the
 * move in progress. TakeDamage lowers currentHealth, and at zero or below it starts the death
 * coroutine, whose sequence leaves the cell and destroys the GameObject when it completes.
 * isAppearing blocks a second appearance until the first finishes, and isDying blocks any second
 * death.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;

namespace graphtest
{
    public class Enemy : MonoBehaviour
    {
        /// <summary>
        /// Dereferenced in Start without a null check, so it must be set before Start runs;
        /// EnemyManager assigns it right after Instantiate.
        /// </summary>
        public global::EnemyData data;
        /// <summary>
        /// Kept in step with the cell's own enemy list by MoveToCell, SmoothMoveToCell and the
        /// death sequence's completion callback.
        /// </summary>
        public Cell currentCell;
        /// <summary>
        /// Reset to data.Health in Start and lowered by TakeDamage, with no clamping in either
        /// direction.
        /// </summary>
        public int currentHealth;

        /// <summary>
        /// Deactivated by UpdateVisuals when a Figure prefab is instantiated in its place.
        /// </summary>
        public GameObject EditorGameObject;
        /// <summary>
        /// Replaced by the instantiated Figure in UpdateVisuals; RotateFigureTowards turns this
        /// object and does nothing while it is null.
        /// </summary>
        public GameObject EnemyFigure;
        public AudioSource enemyAS;
        
        /// <summary>
        /// True from the moment SmoothMoveToCell commits to a step until the enemy is registered
        /// with the target cell; EnemyManager polls it before taking the next step.
        /// </summary>
        public bool IsMoving { get; private set; }
        /// <summary>
        /// Length in seconds of each DOMove step.
        /// </summary>
        public float movementDuration = 0.5f;

        // Настройки поворота
        [SerializeField] private float rotationDuration = 0.3f;
        [SerializeField] private Ease rotationEase = Ease.OutBack;
        /// <summary>
        /// Added to the heading computed from the move direction, so the figure can face along an
        /// axis other than its local +Z.
        /// </summary>
        [SerializeField] private float angleOffset = 90f;

        public Light light;
        private Sequence currentAppearanceSequence;
        private Sequence currentDeathSequence;
        private bool isAppearing = false;
        private bool isDying = false;

        void Start()
        {
            currentHealth = data.Health;
            UpdateVisuals();
            
            // An enemy placed with MoveToCell before its first frame already has a cell here, so
            // it is registered and animated; one with no cell skips both.
            if (currentCell != null)
            {
                currentCell.AddEnemy(this);
                // Play appearance animation if needed
                PlayAppearanceAnimation();
            }
        }

        /// <summary>
        /// All visual setup, including the figure and the light colour, sits inside the data.Image
        /// check, so an enemy type without an Image keeps the prefab's look entirely.
        /// </summary>
        private void UpdateVisuals()
        {
            if (data.Image != null)
            {
                SpriteRenderer ren = GetComponent<SpriteRenderer>();
                if (ren != null)
                {
                    ren.sprite = data.Image;
                    ren.color = data.enemyColor;
                }
                if (data.Figure != null)
                {
                    EditorGameObject.SetActive(false);
                    // Parented under this object so the figure follows the root's moves and its
                    // appearance and death tweens.
                    EnemyFigure = Instantiate(data.Figure, gameObject.transform);
                }
                if (light != null)
                {
                    light.color = data.enemyColor;
                }
            }
        }

        /// <summary>
        /// Instant relocation with no tween. It removes the enemy from the old cell before adding
        /// it to the new one, so the enemy is not left listed in both; passing null only detaches
        /// it.
        /// </summary>
        public void MoveToCell(Cell cell)
        {
            if (currentCell != null)
            {
                currentCell.RemoveEnemy(this);
            }

            currentCell = cell;

            if (cell != null)
            {
                cell.AddEnemy(this);
            }
        }

        /// <summary>
        /// Coroutine for one animated step. A call made while already moving, with a null target,
        /// or onto a cell that refuses the enemy ends at once without changing any state.
        /// </summary>
        public IEnumerator SmoothMoveToCell(Cell targetCell)
        {
            if (IsMoving) yield break;
            if (targetCell == null) yield break;

            // Проверяем через целевую клетку, может ли враг туда зайти
            if (!targetCell.CanAddEnemy())
            {
                yield break;
            }

            IsMoving = true;

            // ДВИЖЕНИЕ ЧЕРЕЗ ЦЕЛЕВУЮ КЛЕТКУ
            Vector3 targetPosition = targetCell.GetMovementTargetForEnemy(this);

            // Поворачиваем спрайт в сторону движения
            RotateFigureTowards(targetPosition);

            // Удаляем врага из текущей клетки
            if (currentCell != null)
            {
                // The enemy belongs to no cell while the tween runs, so the old cell's enemy count
                // drops by one during the move.
                currentCell.RemoveEnemy(this);
            }

            // The step sound plays only after the tween completes, on arrival.
            yield return transform.DOMove(targetPosition, movementDuration)
                                  .SetEase(Ease.OutQuad)
                                  .WaitForCompletion();

            if (enemyAS != null && data.Steps != null && data.Steps.Count > 0)
            {
                enemyAS.PlayOneShot(data.Steps[UnityEngine.Random.Range(0, data.Steps.Count)]);
            }

            // Registration with the target comes after arrival, and IsMoving clears last so
            // waiting callers see the enemy already in its new cell.
            currentCell = targetCell;
            if (currentCell != null)
            {
                currentCell.AddEnemy(this);
            }

            IsMoving = false;
        }

        /// <summary>
        /// Turns only the figure child about Y to face the target on the horizontal plane. Atan2(x,
        /// z) measures the heading from world +Z toward +X: a target one unit along +X gives 90
        /// degrees, and with an angleOffset of 90 the result is a 180 degree yaw.
        /// </summary>
        private void RotateFigureTowards(Vector3 targetPosition)
        {
            if (EnemyFigure == null) return;

            Transform figureTransform = EnemyFigure.transform;

            Vector3 direction = targetPosition - transform.position;
            direction.y = 0;

            // When the target is straight above or below, or at the same spot, there is no
            // heading, so the current rotation is kept.
            if (direction == Vector3.zero) return;

            float angle = Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg;
            angle += angleOffset;

            Quaternion targetRotation = Quaternion.Euler(0, angle, 0);

            // Not awaited, so the turn runs alongside the move tween; RotateMode.Fast takes the
            // shortest way round.
            figureTransform.DOLocalRotate(targetRotation.eulerAngles, rotationDuration, RotateMode.Fast)
                          .SetEase(rotationEase);
        }

        /// <summary>
        /// Works in two passes over the appearance type: the first puts the enemy into a starting
        /// pose, and the second builds a sequence that tweens it to its resting pose. The light
        /// starts at 0 intensity and fades back to the value it had on entry.
        /// </summary>
        public void PlayAppearanceAnimation()
        {
            if (isAppearing) return;
            
            isAppearing = true;
            
            // Store original position
            Vector3 originalPosition = transform.position;
            // The resting point is the cell's position for this enemy when it has a cell.
            // FallFromHeight starts above the current position, but DOMoveY only changes Y, and
            // the following DOJump carries the enemy to this exact point.
            Vector3 finalPosition = currentCell != null ? 
                currentCell.GetPositionForEnemy(this) : transform.position;

            // Store original intensity
            float originalIntensity = 0f;
            if (light != null)
            {
                originalIntensity = light.intensity;
                light.intensity = 0f;
            }

            // Set initial state based on appearance type
            switch (data.appearanceSettings.appearanceType)
            {
                case EnemyAppearanceSettings.AppearanceType.FallFromHeight:
                    // For example, with fallHeight 5 at y = 0, the enemy starts at y = 5.
                    transform.position = originalPosition + Vector3.up * data.appearanceSettings.fallHeight;
                    break;
                case EnemyAppearanceSettings.AppearanceType.ScaleFromZero:
                    transform.localScale = Vector3.zero;
                    break;
                case EnemyAppearanceSettings.AppearanceType.SlideFromSide:
                    // Get direction based on spawn direction
                    Vector3 sideDirection = GetSpawnDirection(currentCell);
                    // For example, a cell facing East puts the enemy 10 units along +X from the
                    // resting point, and it slides back in along -X.
                    transform.position = finalPosition + sideDirection * 10f; // Start 10 units away
                    break;
            }

            // Play spawn sound
            if (enemyAS != null && data.SpawnSounds != null && data.SpawnSounds.Count > 0)
            {
                AudioClip spawnSound = data.SpawnSounds[UnityEngine.Random.Range(0, data.SpawnSounds.Count)];
                enemyAS.PlayOneShot(spawnSound);
            }

            // Play particle if enabled
            if (data.appearanceSettings.playParticleOnStart && data.appearanceSettings.spawnParticlePrefab)
            {
                // Spawned at the starting pose, so for a fall or a slide the particle appears away
                // from the resting point.
                Instantiate(data.appearanceSettings.spawnParticlePrefab, transform.position, Quaternion.identity);
            }

            // Create animation sequence
            currentAppearanceSequence = DOTween.Sequence();

            // Animate based on appearance type
            switch (data.appearanceSettings.appearanceType)
            {
                case EnemyAppearanceSettings.AppearanceType.FallFromHeight:
                    // Fall animation
                    currentAppearanceSequence.Append(
                        transform.DOMoveY(finalPosition.y, data.appearanceSettings.fallDuration)
                            .SetEase(Ease.InCubic)
                    );
                    // Bounce effect
                    currentAppearanceSequence.Append(
                        transform.DOJump(finalPosition, 
                            data.appearanceSettings.bounceHeight, 
                            1, 
                            data.appearanceSettings.bounceDuration)
                    );
                    break;

                case EnemyAppearanceSettings.AppearanceType.ScaleFromZero:
                    // Scale up with overshoot
                    currentAppearanceSequence.Append(
                        transform.DOScale(Vector3.one * data.appearanceSettings.overshootScale, 
                            data.appearanceSettings.scaleDuration * 0.7f)
                            .SetEase(Ease.OutBack)
                    );
                    currentAppearanceSequence.Append(
                        transform.DOScale(Vector3.one, 
                            data.appearanceSettings.scaleDuration * 0.3f)
                            .SetEase(Ease.InOutSine)
                    );
                    break;

                case EnemyAppearanceSettings.AppearanceType.SlideFromSide:
                    // Slide to position
                    currentAppearanceSequence.Append(
                        transform.DOMove(finalPosition, data.appearanceSettings.slideDuration)
                            .SetEase(Ease.OutCubic)
                    );
                    break;
            }

            // Animate light intensity
            if (light != null)
            {
                // Uses the largest duration of all three types, whichever type is chosen. With
                // fallDuration 0.3, bounceDuration 0.2, scaleDuration 0.4 and slideDuration 0.5,
                // the fade takes max(0.5, 0.4, 0.5) = 0.5 seconds.
                float maxDuration = Mathf.Max(
                    data.appearanceSettings.fallDuration + data.appearanceSettings.bounceDuration,
                    data.appearanceSettings.scaleDuration,
                    data.appearanceSettings.slideDuration
                );
                // Inserted at the start once the movement is in, so the fade runs alongside it.
                currentAppearanceSequence.Insert(0f, light.DOIntensity(originalIntensity, maxDuration)
                    .SetEase(Ease.InOutQuad));
            }

            // Play end particle if enabled
            currentAppearanceSequence.OnComplete(() =>
            {
                if (data.appearanceSettings.playParticleOnEnd && data.appearanceSettings.spawnParticlePrefab)
                {
                    Instantiate(data.appearanceSettings.spawnParticlePrefab, transform.position, Quaternion.identity);
                }
                // Clearing the flag in the completion callback lets the next appearance call run
                // only after this sequence ends.
                isAppearing = false;
            });
        }

        /// <summary>
        /// Maps the cell's compass direction to a unit vector on the XZ plane, with North as +Z and
        /// East as +X. Diagonals are normalised so the slide offset keeps its length; NorthEast
        /// gives about (0.707, 0, 0.707). With no cell or Direction.None, it falls back to North.
        /// </summary>
        private Vector3 GetSpawnDirection(Cell cell)
        {
            if (cell == null || cell.spawnDirection == Cell.Direction.None)
                return Vector3.forward;

            switch (cell.spawnDirection)
            {
                case Cell.Direction.North: return Vector3.forward;
                case Cell.Direction.NorthEast: return (Vector3.forward + Vector3.right).normalized;
                case Cell.Direction.East: return Vector3.right;
                case Cell.Direction.SouthEast: return (Vector3.back + Vector3.right).normalized;
                case Cell.Direction.South: return Vector3.back;
                case Cell.Direction.SouthWest: return (Vector3.back + Vector3.left).normalized;
                case Cell.Direction.West: return Vector3.left;
                case Cell.Direction.NorthWest: return (Vector3.forward + Vector3.left).normalized;
                default: return Vector3.forward;
            }
        }

        /// <summary>
        /// Sound and the optional start particle fire immediately. Leaving the cell and Destroy
        /// wait for the sequence's completion callback, and the coroutine itself ends when the
        /// sequence completes.
        /// </summary>
        private IEnumerator DieWithAnimation()
        {
            // isDying is never reset, so further lethal hits during the sequence start nothing
            // new.
            if (isDying) yield break;
            
            isDying = true;

            // Play death sound
            if (enemyAS != null && data.DeathSounds != null && data.DeathSounds.Count > 0)
            {
                AudioClip deathSound = data.DeathSounds[UnityEngine.Random.Range(0, data.DeathSounds.Count)];
                enemyAS.PlayOneShot(deathSound);
            }

            // Play death particle if enabled
            if (data.deathSettings.playParticleOnStart && data.deathSettings.deathParticlePrefab)
            {
                Instantiate(data.deathSettings.deathParticlePrefab, transform.position, Quaternion.identity);
            }

            // Create death animation sequence
            currentDeathSequence = DOTween.Sequence();

            // Animate based on death type
            switch (data.deathSettings.deathType)
            {
                case EnemyDeathSettings.DeathType.ScaleToZero:
                    currentDeathSequence.Append(
                        transform.DOScale(Vector3.zero, data.deathSettings.deathDuration)
                            .SetEase(Ease.InBack)
                    );
                    break;

                // Runs a tilt, a fixed 1 second pause, then a shrink: with deathDuration 0.5 that
                // is 0.25 + 1 + 0.25 = 1.5 seconds in all.
                case EnemyDeathSettings.DeathType.FallAndScale:
                    // Fall animation
                    currentDeathSequence.Append(
                        transform.DORotate(new Vector3(0, 0, data.deathSettings.fallAngle), 
                            data.deathSettings.deathDuration * 0.5f, 
                            RotateMode.Fast)
                            .SetEase(Ease.OutBounce)
                    );
                    // Scale down
                    currentDeathSequence.AppendInterval(1);
                    currentDeathSequence.Append(
                        transform.DOScale(Vector3.zero, 
                            data.deathSettings.deathDuration * 0.5f)
                    );
                    break;

                // Splits deathDuration 30/70 between tilt and sink; the sink target is 2 units
                // below the height at the moment the sequence is built.
                case EnemyDeathSettings.DeathType.FallAndSink:
                    // Fall animation
                    currentDeathSequence.Append(
                        transform.DORotate(new Vector3(0, 0, data.deathSettings.fallAngle), 
                            data.deathSettings.deathDuration * 0.3f, 
                            RotateMode.Fast)
                    );
                    // Sink down
                    currentDeathSequence.Append(
                        transform.DOMoveY(transform.position.y - 2f, data.deathSettings.deathDuration * 0.7f)
                            .SetEase(Ease.InCubic)
                    );
                    break;

                case EnemyDeathSettings.DeathType.JustSink:
                    // Just sink down
                    currentDeathSequence.Append(
                        transform.DOMoveY(transform.position.y - 2f, data.deathSettings.deathDuration)
                            .SetEase(Ease.InCubic)
                    );
                    break;
            }

            // Animate light intensity fade
            if (light != null)
            {
                // The fade starts at time 0 and runs in parallel over 80% of deathDuration, so
                // with 0.5 the light is out after 0.4 seconds.
                currentDeathSequence.Insert(0f, light.DOIntensity(0f, data.deathSettings.deathDuration * 0.8f)
                    .SetEase(Ease.OutQuad));
            }

            // Play end particle and cleanup
            currentDeathSequence.OnComplete(() =>
            {
                if (data.deathSettings.playParticleOnEnd && data.deathSettings.deathParticlePrefab)
                {
                    Instantiate(data.deathSettings.deathParticlePrefab, transform.position, Quaternion.identity);
                }

                // Remove from cell
                if (currentCell != null)
                {
                    // Leaving the cell before Destroy keeps the cell from holding an enemy whose
                    // object is gone.
                    currentCell.RemoveEnemy(this);
                }

                // Destroy the enemy
                Destroy(gameObject);
            });

            // Wait for animation to complete
            yield return currentDeathSequence.WaitForCompletion();
        }

        /// <summary>
        /// For example, health 3 and damage 5 gives -2 and a death. Each call at or below zero
        /// calls Die, but isDying lets only the first start the sequence.
        /// </summary>
        public void TakeDamage(int damage)
        {
            currentHealth -= damage;
            if (currentHealth <= 0)
            {
                Die();
            }
        }

        private void Die()
        {
            StartCoroutine(DieWithAnimation());
        }
    }
}
