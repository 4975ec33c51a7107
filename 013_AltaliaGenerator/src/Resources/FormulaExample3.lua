sin (x + exp (t*5) + random(10) / 1.5)
