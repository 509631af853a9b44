// Blank placeholder effect.
